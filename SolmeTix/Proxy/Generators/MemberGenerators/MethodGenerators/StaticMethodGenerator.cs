/*
 * In the abstract-proxy stage, after both core-method generators, defines for a method a protected
 * static method on the proxy type. It takes the proxy instance followed by the method's own
 * parameters, forwards them all to `info.CoreMethod` and returns its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators {
	public class StaticMethodGenerator : BaseMethodGenerator {
		protected override GenerationStage GenerationStage {
			get { return GenerationStage.AbstractProxy; }
		}

		public override IEnumerable<Type> RunsAfter {
			get {
				yield return typeof(CoreMethodForImplementedMethodGenerator);
				yield return typeof(CoreMethodForNonImplementedMethodGenerator);
			}
		}

		public override void Build(MethodInfo method, IMethodGenerationInfo info) {
			var parameters = Helper.GetMethodParameters(method).Prepend(new Parameter("instance").OfType(info.ProxyGenerationInfo.ProxyTypeBuilder).Input()).ToArray();
			info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Method(GetStaticMethodName(method, info))
				.Protected().Static().Returns(method.ReturnType).WithParameters(parameters)
				.WithBody(il => {
					il.Emit(OpCodes.Ldarg_0);
					// The loop runs Length − 1 times because "instance" was prepended. Original
					// parameter i sits at argument slot i + 1, using `Ldarg_1`–`Ldarg_3` for the
					// first three and `Ldarg_S` beyond; a five-parameter method loads slots 4 and
					// 5 with `Ldarg_S`.
					for(var i = 0; i < parameters.Length - 1; i++) {
						switch(i) {
							case 0:
								il.Emit(OpCodes.Ldarg_1);
								break;
							case 1:
								il.Emit(OpCodes.Ldarg_2);
								break;
							case 2:
								il.Emit(OpCodes.Ldarg_3);
								break;
							default:
								il.Emit(OpCodes.Ldarg_S, (byte)(i + 1));
								break;
						}
					}
					// `OpCodes.Call` dispatches non-virtually to `CoreMethod` with the loaded
					// instance as its first argument.
					il.Emit(OpCodes.Call, info.CoreMethod);
					il.Emit(OpCodes.Ret);
				}));
		}
	}
}

/*
 * Gives the proxy type a public constructor mirroring each non-private base constructor that takes
 * parameters, each body passing its arguments straight to that base constructor. It runs after the
 * dictionary-constructor generator and before the members generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Generators.MemberGenerators;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators
{
	public class TargetProxyCustomConstructorsGenerator : BaseProxyGenerator
	{
		public override IEnumerable<Type> RunsAfter
		{
			get
			{
				yield return typeof(TargetProxyDictionaryConstructorGenerator);
			}
		}

		public override IEnumerable<Type> RunsBefore
		{
			get
			{
				yield return typeof(TargetProxyMembersGenerator);
			}
		}

		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			// Skipped when the base is object, whose only constructor takes no parameters.
			return info.ProxyTypeBuilder.BaseType != typeof(object);
		}

		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			var constructors = info.ProxyTypeBuilder.BaseType.GetConstructors(AllInstanceMembers);
			foreach (var ctor in constructors)
			{
				if (ctor.IsPrivate)
					continue;
				var parameters = ctor.GetParameters();
				// Parameterless constructors and constructors taking a single IDictionary<string,
				// object> are not copied here.
				if (parameters.Length == 0)
					continue;
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(IDictionary<string, object>))
					continue;
				var currentParameters = parameters.Select(param => new Parameter(param.Name).OfType(param.ParameterType)).ToArray();
				info.ProxyTypeBuilder.Define(new Constructor().Public().WithParameters(currentParameters).WithBody(il =>
				{
					// Loads this and every argument; indexes above 3 use ldarg.s with a byte
					// index.
					il.Emit(OpCodes.Ldarg_0);
					for (int k = 0; k < parameters.Length; k++)
					{
						switch (k)
						{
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
								il.Emit(OpCodes.Ldarg_S, (byte)(k + 1));
								break;
						}
					}
					// Call rather than callvirt invokes the base constructor non-virtually on the
					// instance being built.
					il.Emit(OpCodes.Call, ctor);
					il.Emit(OpCodes.Ret);
				}));
			}
		}
	}
}

/*
 * Adds a public constructor to the target proxy that takes the values dictionary, and records it
 * in info.DictionaryCtor. It lists TargetProxyDafaultConstructorGenerator in RunsAfter and
 * TargetProxyCustomConstructorsGenerator in RunsBefore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Configuration;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators
{
	public class TargetProxyDictionaryConstructorGenerator : BaseProxyGenerator
	{
		public override IEnumerable<Type> RunsAfter
		{
			get
			{
				yield return typeof(TargetProxyDafaultConstructorGenerator);
			}
		}

		public override IEnumerable<Type> RunsBefore
		{
			get
			{
				yield return typeof(TargetProxyCustomConstructorsGenerator);
			}
		}

		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			return true;
		}

		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			// Unlike the abstract proxy's version, there is no parameterless fallback here. The
			// body always passes values to the base constructor that takes CtorArgsTypes.
			var baseCtor = info.ProxyTypeBuilder.BaseType.GetConstructor(AllInstanceMembers, null, ProxyGenerationInfo.CtorArgsTypes, null);

			info.DictionaryCtor = info.ProxyTypeBuilder.Define(new Constructor()
				.Public()
				.WithParameters(new Parameter("values").OfType<IDictionary<string, object>>())
				.WithBody(il =>
				{
					il.Emit(OpCodes.Ldarg_0);
					il.Emit(OpCodes.Ldarg_1);
					il.Emit(OpCodes.Call, baseCtor);
					il.Emit(OpCodes.Ret);
				}));
		}
	}
}

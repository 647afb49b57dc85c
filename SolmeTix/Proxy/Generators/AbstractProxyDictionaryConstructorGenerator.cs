/*
 * Adds a constructor to the proxy type being built that takes an IDictionary<string, object> named
 * values, and records it in info.DictionaryCtor. It lists AspectsGenerator in RunsAfter and
 * AbstractProxyCtorsGenerator in RunsBefore, and CanBuild accepts every configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

using SolmeTix.Proxy.Configuration;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators
{
	public class AbstractProxyDictionaryConstructorGenerator : BaseProxyGenerator
	{
		public override IEnumerable<Type> RunsAfter
		{
			get
			{
				yield return typeof(AspectsGenerator);
			}
		}

		public override IEnumerable<Type> RunsBefore
		{
			get
			{
				yield return typeof(AbstractProxyCtorsGenerator);
			}
		}

		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			return true;
		}

		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			// Both base constructors are searched with AllInstanceMembers, so non-public
			// constructors also qualify. The first is the one whose parameters are
			// ProxyGenerationInfo.CtorArgsTypes; the second is the parameterless one.
			var baseCtorWithArgs = info.ProxyTypeBuilder.BaseType.GetConstructor(AllInstanceMembers, null, ProxyGenerationInfo.CtorArgsTypes, null);
			var baseCtor = info.ProxyTypeBuilder.BaseType.GetConstructor(AllInstanceMembers, null, Type.EmptyTypes, null);

			info.DictionaryCtor = info.ProxyTypeBuilder.Define(new Constructor()
				 .Internal()
				 .WithParameters(new Parameter("values").OfType<IDictionary<string, object>>())
				 .WithBody(il =>
				 {
					 // The order of declaration sets the indexes: the int is local 0 and the
					 // object is local 1.
					 il.DeclareLocal(typeof(int));
					 il.DeclareLocal(typeof(object));
					 il.Emit(OpCodes.Ldarg_0);
					 // When the base has the CtorArgsTypes constructor, the values dictionary is
					 // passed to it.
					 if (baseCtorWithArgs != null)
					 {
						 il.Emit(OpCodes.Ldarg_1);
						 il.Emit(OpCodes.Call, baseCtorWithArgs);
					 }
					 else
					 {
						 // Without that constructor, the parameterless base constructor is called
						 // and local 0 is set to 0.
						 il.Emit(OpCodes.Call, baseCtor);
						 il.Emit(OpCodes.Ldc_I4_0);
						 il.Emit(OpCodes.Stloc_0);
					 }
				 }));
		}
	}
}

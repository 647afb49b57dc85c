using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Proxy.Helpers;
namespace SolmeTix.Proxy.Generators
{
	/// <summary>
	/// SolmeTix.Proxy generator, that generates target proxy default constructor.
	/// </summary>
	public class TargetProxyDafaultConstructorGenerator : BaseProxyGenerator
	{
		/// <summary>
		/// Defines the left positional constraint in the generator chain.
		/// </summary>
		public override IEnumerable<Type> RunsAfter
		{
			get { yield return typeof(TargetProxyStaticConstructorGenerator); } 
		}

		/// <summary>
		/// Defines the right positional constraint in the generator chain.
		/// </summary>
		public override IEnumerable<Type> RunsBefore
		{
			get { yield return typeof(TargetProxyDictionaryConstructorGenerator); }
		}

		/// <summary>
		/// Determines wather to run the current generator on the info of the ProxyConfiguration.
		/// </summary>
		/// <param name="config">The ProxyConfiguration to configure.</param>
		/// <param name="info">The type generation information</param>
		/// <returns>Always true.</returns>
		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			return true;
		}

		/// <summary>
		/// Creates the proxy default constructor, that will be called by new T() syntax and sets
		/// info.DefaultCtor of the current info.
		/// </summary>
		/// <param name="config">The ProxyConfiguration to configure.</param>
		/// <param name="info">The type generation information</param>
		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
		{
			// The base type must have an instance constructor taking the single dictionary
			// argument, found with any visibility.
			var baseCtor = info.ProxyTypeBuilder.BaseType
				.GetConstructor(AllInstanceMembers, null, ProxyGenerationInfo.CtorArgsTypes, null);

			info.DefaultCtor = info.ProxyTypeBuilder
				.Define
				(
					new Constructor()
					.Public()
					.WithBody(il =>
						{
							// A parameterless new T() call passes null as the dictionary to the
							// base constructor, so that constructor has to accept null.
							il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
							il.Emit(System.Reflection.Emit.OpCodes.Ldnull);
							il.Emit(System.Reflection.Emit.OpCodes.Call, baseCtor);
							il.Emit(System.Reflection.Emit.OpCodes.Ret);
						}
					)
				);
		}
	}
}

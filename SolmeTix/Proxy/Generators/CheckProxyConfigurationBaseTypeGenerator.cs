/*
 * Checks a proxy's base type before CollectTargetTypeInterfacesGenerator runs. Through Guard.If it
 * flags an interface, sealed or value-type base. For a class base it requires a constructor that
 * is visible to subclasses and is either parameterless or takes a single IDictionary<string,
 * object>.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Proxy.Generators {
	public class CheckProxyConfigurationBaseTypeGenerator : BaseProxyGenerator {
		public override IEnumerable<Type> RunsBefore {
			get { yield return typeof(CollectTargetTypeInterfacesGenerator); }
		}

		/// <summary>
		/// Applies to every configuration without exception.
		/// </summary>
		public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info) {
			return true;
		}

		public override void Build(ProxyConfiguration config, ProxyGenerationInfo info) {
			Guard.If<ProxyConfiguration>(info.BaseType.IsInterface, () => config,
			                             "Implementation type cannot be specified for non interface type.");
			Guard.If<ProxyConfiguration>(info.BaseType.IsSealed || info.BaseType.IsValueType, () => config,
			                             "Implementation type must be inheritable.");
			Type proxyBaseType = info.BaseType ?? info.GenerationType;
			if (!proxyBaseType.IsInterface) {
				var constructors = proxyBaseType.GetConstructors(AllInstanceMembers);
				bool hasRightConstructor = false;
				foreach (var ctor in constructors) {
					// Private, internal and private protected constructors are skipped; public,
					// protected and protected internal ones are considered.
					if (!(ctor.IsPrivate || ctor.IsAssembly || ctor.IsFamilyAndAssembly)) {
						var parameters = ctor.GetParameters();
						// A () or (IDictionary<string, object>) constructor qualifies. An (int)
						// constructor, two parameters, or a Dictionary<string, object> parameter
						// do not, because the parameter type must match exactly.
						if (parameters.Length <= 1 && 	//default ctor or ctor with one IDictionary<string,object> parameter
						    (parameters.Length != 1 || (parameters[0].ParameterType == typeof(IDictionary<string, object>)))) {
							hasRightConstructor = true;
							break;
						}
					}
				}
				Guard.If(!hasRightConstructor, () => config,
				         "Base type does must contains default constructor or constructor with IDictionary<string, object> single parameter or both.");
			}
		}
	}
}

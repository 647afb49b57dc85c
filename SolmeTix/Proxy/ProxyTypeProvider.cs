/*
 * Resolves the runtime type for TYPE by asking the proxy generator, fetched once at construction,
 * for the proxy type of TYPE in the given context.
 */
#region Using Directives

using System;
using SolmeTix.Proxy.Configuration;

#endregion

namespace SolmeTix.Proxy {
	public class ProxyTypeProvider : ITypeProvider {
		private IProxyGenerator _proxyGenerator;

		public ProxyTypeProvider() {
			_proxyGenerator = Type<IProxyGenerator>.GetInstance();
		}

		#region ITypeProvider Members

		public Type GetRealType<TYPE>(string context) {
			return _proxyGenerator.GetProxyType(new ProxyConfiguration(typeof(TYPE), context));
		}

		#endregion
	}
}

/*
 * Adds the open generic ProxyAspect<> to the aspects of every proxy configuration this convention
 * is applied to.
 */
#region Using Directives

using SolmeTix.Aspects;
using SolmeTix.Conventions;

#endregion

namespace SolmeTix.Proxy.Configuration.Conventions {
	internal class ProxyAspectConvention : Convention<ProxyConfigParam> {
		public override void Apply(ProxyConfigParam config) {
			config.AddAspect(typeof(ProxyAspect<>));
		}
	}
}

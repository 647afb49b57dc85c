/*
 * Common base for proxy type generators. It fixes Context to "ProxyGenerator" and redeclares
 * CanBuild and Build as abstract, so each subclass must supply both.
 */
using System.Reflection.Emit;

using SolmeTix.Proxy.Configuration;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators
{
	public abstract class BaseProxyGenerator : BaseGenerator<ProxyConfiguration,ProxyGenerationInfo>
	{
		public override string Context
		{
			get { return "ProxyGenerator"; }
		}

		public abstract override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info);

		public abstract override void Build(ProxyConfiguration config, ProxyGenerationInfo info);
	}
}

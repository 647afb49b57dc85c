/*
 * Defines a private static constructor on the target proxy type and stores its builder in
 * info.StaticCtor for later generators.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators
{
    public class TargetProxyStaticConstructorGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(DefineTargetProxyTypeBuilderGenerator);
            }
        }

        public override IEnumerable<Type> RunsBefore
        {
            get
            {
                yield return typeof(TargetProxyDafaultConstructorGenerator);
            }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            // Must run after the target type is defined, since ProxyTypeBuilder has to be the
            // target type's builder by then.
            info.StaticCtor = info.ProxyTypeBuilder.Define(new Constructor().Private().Static());
        }
    }
}

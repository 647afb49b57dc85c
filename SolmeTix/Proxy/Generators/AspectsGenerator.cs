/*
 * Proxy generation step, applied to every configuration, that emits the configured aspects onto
 * the proxy type being built. For each aspect type it asks the emitter providers in turn and uses
 * the first one that returns an emitter; an aspect no provider accepts is skipped without error.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Metadata;
using SolmeTix.Proxy.Configuration;
using Type = System.Type;


namespace SolmeTix.Proxy.Generators
{
    public class AspectsGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get { yield return typeof(DefineAbstractProxyTypeBuilderGenerator); }
        }

        public override IEnumerable<Type> RunsBefore
        {
            get { yield return typeof(AbstractProxyDictionaryConstructorGenerator); }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            foreach (var aspectType in config.Aspects())
            {
                IAspectEmitter emitter = null;

                // Providers are fetched again for each aspect, and their order decides which one
                // wins when several accept the same type.
                var emitters = Type<IAspectEmitterProvider>.GetAllInstances();
                foreach (var item in emitters)
                {
                    emitter = item.GetEmitter(aspectType);
                    if (emitter != null)
                        break;
                }

                if (emitter != null)
                    emitter.EmitAspect(info.ProxyTypeBuilder, info.GenerationType);
            }
        }
    }
}

/*
 * Proxy generation step that gathers the interfaces the proxy type will implement and stores them
 * in info.Interfaces. CanBuild always returns true, and the step declares that it runs before
 * ColletMembersToGenerateTargetTypeGenerator.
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
    public class CollectTargetTypeInterfacesGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsBefore
        {
            get
            {
                yield return typeof(ColletMembersToGenerateTargetTypeGenerator);
            }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            // A HashSet drops duplicates that the generated type, base type and aspects share; the
            // order of the resulting array is not defined.
            var interfaces = new HashSet<Type>(config.GeneratedType.GetInterfaces());
            // GetInterfaces on an interface leaves out the interface itself, so it is added
            // explicitly.
            if(config.GeneratedType.IsInterface)
            {
                interfaces.Add(config.GeneratedType);
            }
            interfaces.UnionWith(config.BaseType().GetInterfaces());
            foreach (var aspect in config.Aspects())
            {
                // An aspect given as a Type contributes that type's interfaces; any other aspect
                // object contributes those of its runtime type.
                var asp = aspect as Type;
                if (asp != null)
                    interfaces.UnionWith(asp.GetInterfaces());
                else
                    interfaces.UnionWith(aspect.GetType().GetInterfaces());
            }

            info.Interfaces = interfaces.ToArray();
        }
    }
}

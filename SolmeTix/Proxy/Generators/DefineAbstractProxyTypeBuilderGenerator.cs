/*
 * A proxy-generation step ordered after the member-collecting generator and before
 * AspectsGenerator. CanBuild always accepts. Build defines a public abstract type in the shared
 * proxies module, deriving from the info's base type and implementing its interfaces. It then
 * records that generation has reached the abstract-proxy stage.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Aspects;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators
{
    public class DefineAbstractProxyTypeBuilderGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(ColletMembersToGenerateTargetTypeGenerator);
            }
        }

        public override IEnumerable<Type> RunsBefore
        {
            get
            {
                yield return typeof(AspectsGenerator);
            }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            // For generation type Order with TypeId 3 the name is "OrderAbstractProxy3".
            // ModuleBuilder.DefineType rejects a type name already defined in the module, so
            // TypeId must differ between builds of the same type.
            string abstractProxyTypeName = "{0}AbstractProxy{1}".FormatWith(info.GenerationType.Name, info.TypeId);

            info.ProxyTypeBuilder = ProxyGenerationInfo.ProxiesModuleBuilder.DefineType(abstractProxyTypeName, TypeAttributes.Public | TypeAttributes.Abstract, info.BaseType, info.Interfaces);
            info.GenerationStage = GenerationStage.AbstractProxy;
        }
    }
}

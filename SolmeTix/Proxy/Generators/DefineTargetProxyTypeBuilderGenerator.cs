/*
 * Starts the concrete proxy type: a public type that derives from the abstract proxy type built in
 * the previous step, defined in the shared proxies module.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Configuration;

namespace SolmeTix.Proxy.Generators
{
    public class DefineTargetProxyTypeBuilderGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(AbstractProxyMembersGenerator);
            }
        }

        public override IEnumerable<Type> RunsBefore
        {
            get
            {
                yield return typeof(TargetProxyStaticConstructorGenerator);
            }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            // For GenerationType Customer and TypeId 7 the name is "CustomerProxy7"; the id suffix
            // tells apart proxies of the same type.
            var typeName = "{0}Proxy{1}".FormatWith(info.GenerationType.Name, info.TypeId);

            // Replaces ProxyTypeBuilder, so later generators add members to the target type rather
            // than to the finished abstract one.
            info.ProxyTypeBuilder = ProxyGenerationInfo.ProxiesModuleBuilder.DefineType(typeName, TypeAttributes.Public, info.AbstractProxyType);

            info.GenerationStage = GenerationStage.TargetProxy;

            // Marks the new type with the proxy attribute, carrying config.GeneratedType as its
            // argument.
            info.ProxyTypeBuilder.SetCustomAttribute(new CustomAttributeBuilder(ProxyGenerationInfo.ProxyAttributeCtor,
                new object[] { config.GeneratedType }));
        }
    }
}

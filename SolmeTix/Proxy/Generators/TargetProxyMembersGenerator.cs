/*
 * Final proxy generator step: after constructor generation, it hands every pending member to the
 * content builder service, closes the static constructor and bakes the type.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators
{
    public class TargetProxyMembersGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get { yield return typeof(TargetProxyCustomConstructorsGenerator); }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            // CurrentMemberIndex is the zero-based position of the member being built; it is reset
            // here and advanced after each one.
            info.CurrentMemberIndex = 0;

            info.MembersToGenerate.ForEach(x =>
            {
                ContentBuilderService.Build("ProxyGenerator", x, info);
                info.CurrentMemberIndex++;
            });

            info.StaticCtor.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Ret);

            // CreateType finishes the TypeBuilder; no members can be defined on it afterwards.
            info.GeneratedType = info.ProxyTypeBuilder.CreateType();
        }
    }
}

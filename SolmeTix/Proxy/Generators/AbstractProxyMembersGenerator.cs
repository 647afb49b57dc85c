/*
 * Generates every member of the abstract proxy type and then finishes that type. It runs after the
 * constructor generator and before the target proxy type is defined, because that step derives
 * from the type created here.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using SolmeTix.Proxy.Configuration;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators
{
    public class AbstractProxyMembersGenerator : BaseProxyGenerator
    {
        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(AbstractProxyCtorsGenerator);
            }
        }

        public override IEnumerable<Type> RunsBefore
        {
            get
            {
                yield return typeof(DefineTargetProxyTypeBuilderGenerator);
            }
        }

        public override bool CanBuild(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            return true;
        }

        public override void Build(ProxyConfiguration config, ProxyGenerationInfo info)
        {
            info.CurrentMemberIndex = 0;

            // CurrentMemberIndex is reset and then advanced so that it matches the position of the
            // member being built.
            info.MembersToGenerate.ForEach(x =>
            {
                ContentBuilderService.Build("ProxyGenerator", x, info);
                info.CurrentMemberIndex++;
            });

            var ctorIL = info.DictionaryCtor.GetILGenerator();
            // Member builders append IL to the dictionary constructor, so its ret comes only after
            // all of them; CreateType then closes the type to further members.
            ctorIL.Emit(OpCodes.Ret);

            info.AbstractProxyType = info.ProxyTypeBuilder.CreateType();
        }
    }
}

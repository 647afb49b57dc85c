/*
 * The base for item-property steps that add a static stub for one accessor to the abstract proxy
 * type; these steps run before AbstractPropertyGenerator. The stub takes the proxy instance
 * followed by the accessor's parameters and returns the accessor's return type. Its body throws
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Generators;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators {
    public abstract class StaticAccessMethodGenerator : BaseItemPropertyGenerator {
        protected override GenerationStage GenerationStage {
            get {
                return GenerationStage.AbstractProxy;
            }
        }

        public override IEnumerable<Type> RunsBefore {
            get {
                yield return typeof(AbstractPropertyGenerator);
            }
        }

        protected void GenerateAccessMethod(MethodInfo sourceMethod, IMemberGenerationInfo info) {
            // The name joins the accessor name and the member index, e.g. set_Item at index 3
            // gives set_Item3, and the method is defined as ~set_Item3.
            var coreAccessMethodName = "{0}{1}".FormatWith(sourceMethod.Name, info.CurrentMemberIndex);
            var parameters = Helper.GetMethodParameters(sourceMethod).Prepend(
                new Parameter("instance").OfType(info.ProxyGenerationInfo.ProxyTypeBuilder).Input()).ToArray();

            info.ProxyGenerationInfo.ProxyTypeBuilder.Define(new Method("~{0}".FormatWith(coreAccessMethodName))
                .Internal()
                .Protected()
                .Static()
                .Returns(sourceMethod.ReturnType)
                .WithParameters(parameters)
                .WithBody(il => {
                    // default implementation
                    il.Emit(OpCodes.Newobj, typeof(NotImplementedException).GetConstructor(Type.EmptyTypes));
                    il.Emit(OpCodes.Throw);
                })
            );
        }
    }
}

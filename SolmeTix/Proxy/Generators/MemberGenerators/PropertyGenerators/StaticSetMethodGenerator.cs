/*
 * In the abstract proxy stage, and after the static getter generator, adds a protected static void
 * method per property that sets the core property on a given proxy instance. For a core property
 * Title, the method is named ~TitleSetter and takes the instance and the new value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Generators;
using SolmeTix.Utils;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Proxy.Configuration;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
    public class StaticSetMethodGenerator : BasePropertyGenerator
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }

        public override IEnumerable<Type> RunsAfter
        {
            get { yield return typeof(StaticGetMethodGenerator); }
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
        {
            // The tilde cannot appear in a C# identifier, so this name cannot clash with members
            // declared in C#.
            var name = "~{0}Setter".FormatWith(info.CoreProperty.Name);

            info.ProxyGenerationInfo.ProxyTypeBuilder.
                Define(new Method(name).Protected().Static().Returns(typeof(void)).
                        WithParameters(
                                new Parameter("instance").OfType(info.ProxyGenerationInfo.ProxyTypeBuilder),
                                new Parameter("value").OfType(property.PropertyType)
                    ).
                        WithBody(il => 
                        {
                            var set = info.CoreProperty.GetSetMethod(true);

                            // Non-public setters are included; with no setter at all, the emitted
                            // body is just ret, so the method does nothing. OpCodes.Call invokes
                            // that exact setter without virtual dispatch.
                            if (set != null)
                            {
                                il.Emit(OpCodes.Ldarg_0);
                                il.Emit(OpCodes.Ldarg_1);
                                il.Emit(OpCodes.Call, set);
                            }

                            il.Emit(OpCodes.Ret);
                        }
                ));
        }
    }
}

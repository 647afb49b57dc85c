/*
 * An abstract-proxy step for properties that have no storage field but do have an implementation
 * in the base type. For such a property it defines a protected virtual core property that
 * delegates to the base property, and stores it in info.CoreProperty. The getter calls the base
 * getter, or returns the type's default value when the base is write-only. The setter calls the
 * base setter, or does nothing when the base is read-only. Running after StorageFieldGenerator
 * means StorageField is already decided when CanBuild checks it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators {
    public class CorePropertyForImplementedPropertyGenerator : BasePropertyGenerator {
        protected override GenerationStage GenerationStage {
            get {
                return GenerationStage.AbstractProxy;
            }
        }

        public override IEnumerable<Type> RunsAfter {
            get {
                yield return typeof(StorageFieldGenerator);
            }
        }

        public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info) {
            if (!base.CanBuild(property, info)) {
                return false;
            }

            return info.StorageField == null && GetBaseTypePropertyImplementation(property, info) != null;
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info) {
            PropertyInfo baseProperty = GetBaseTypePropertyImplementation(property, info);
            var coreName = GetCorePropertyName(property, info);

            info.CoreProperty = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Property(coreName)
                    .Protected()
                    .Virtual()
                    .OfType(property.PropertyType)
                    .WithGetterBody(il => {
                        // With no base getter the emitted getter returns the default value.
                        if (!baseProperty.CanRead) {
                            // The local is never assigned, so it holds the zero-initialised
                            // default, e.g. null, 0 or false.
                            var defaultValue = il.DeclareLocal(property.PropertyType);
                            il.Emit(OpCodes.Ldloc, defaultValue);
                            il.Emit(OpCodes.Ret);
                            return;
                        }

                        //ldarg.0		// this
                        //call        super property
                        //ret
                        il.Emit(OpCodes.Ldarg_0);
                        // GetGetMethod(true) also finds a non-public getter. Call rather than
                        // Callvirt reaches the base implementation directly instead of dispatching
                        // to an override.
                        il.Emit(OpCodes.Call, baseProperty.GetGetMethod(true));
                        il.Emit(OpCodes.Ret);
                    })
                    .WithSetterBody(il => {
                        // Without a base setter the body is just Ret, so assignments are silently
                        // ignored.
                        if (baseProperty.CanWrite) {
                            // ldarg.0		// this
                            // ldarg.1		// value
                            // call        super property
                            il.Emit(OpCodes.Ldarg_0);
                            il.Emit(OpCodes.Ldarg_1);
                            il.Emit(OpCodes.Call, baseProperty.GetSetMethod(true));
                        }

                        //ret
                        il.Emit(OpCodes.Ret);
                    })
            );
        }
    }
}

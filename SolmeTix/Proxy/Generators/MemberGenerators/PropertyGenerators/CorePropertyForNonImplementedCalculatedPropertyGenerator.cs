/*
 * Emits a placeholder core property during the abstract-proxy stage, ordered after
 * StorageFieldGenerator. CanBuild accepts a property only if it passes the base checks, carries
 * CalculatedAttribute declared directly on it (inherit is false), has no setter, and has no
 * base-type implementation. Build defines a protected virtual property under the core name, with a
 * getter that returns the type's default and a setter that does nothing, and stores it in
 * info.CoreProperty.
 */
namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators {
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using SolmeTix.Proxy.Generators;
    using SolmeTix.Proxy.Helpers;
    using SolmeTix.Utils;
using System.Collections.Generic;

    public class CorePropertyForNonImplementedCalculatedPropertyGenerator :
        BasePropertyGenerator  {

        protected override GenerationStage
            GenerationStage {
            get {
                return GenerationStage.AbstractProxy;
            }
        }

        public override IEnumerable<System.Type> RunsAfter {
            get {
                yield return typeof(StorageFieldGenerator);
            }
        }

        public override bool CanBuild(
            PropertyInfo property,
            IPropertyGenerationInfo info) {

            if (!base.CanBuild(property, info)) {
                return false;
            }

            if (property.GetCustomAttribute<CalculatedAttribute>(false) == null) {
                return false;
            }

            if (property.CanWrite) {
                return false;
            }

            return this.GetBaseTypePropertyImplementation(property, info) == null;
        }

        public override void Build(
            PropertyInfo property,
            IPropertyGenerationInfo info) {

            var corePropertyName = this.GetCorePropertyName(property, info);
            info.CoreProperty = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Property(corePropertyName)
                    .Protected()
                    .Virtual()
                    .OfType(property.PropertyType)
                    .WithGetterBody(il => {
                        // The getter returns the type's default: null for references and
                        // interfaces, and a zeroed local for value types, Nullable<T> included.
                        if (property.PropertyType.IsClass || 
                            property.PropertyType.IsInterface) {
                            il.Emit(OpCodes.Ldnull);
                        }
                        else if (property.PropertyType.IsValueType) {
                            // The local is never stored to, so the returned value relies on the
                            // generator's locals being zero-initialised.
                            il.Emit(OpCodes.Ldloc, il.DeclareLocal(property.PropertyType));
                        }
                        il.Emit(OpCodes.Ret);
                    })
                    .WithSetterBody(il => {
                        // The setter ignores the assigned value, so writes through the core
                        // property are discarded.
                        il.Emit(OpCodes.Ret);
                    })
            );
        }
    }
}

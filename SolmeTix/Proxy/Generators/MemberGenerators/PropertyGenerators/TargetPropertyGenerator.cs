/*
 * Emits a public proxy property with the source property's name, type and readability. Its
 * accessors only forward to info.CoreProperty. It runs in the abstract-proxy stage after the three
 * core-property generators, because the emitted IL needs CoreProperty to exist. When the proxy's
 * base type declares a property with that name, the new property overrides it if the base accessor
 * is overridable and hides it with new otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Reflection.Emit;

using SolmeTix.Proxy.Helpers;

using GeneratorBase = SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.BasePropertyGenerator;
using GenerationStage = SolmeTix.Proxy.Generators.GenerationStage;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
    public class TargetPropertyGenerator :
        GeneratorBase
    {
        protected override GenerationStage GenerationStage
        {
            get { return GenerationStage.AbstractProxy; }
        }
        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(CorePropertyForImplementedPropertyGenerator);
                yield return typeof(CorePropertyForNonImplementedPropertyGenerator);
                yield return typeof(CorePropertyForNonImplementedCalculatedPropertyGenerator);
            }
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
        {
            var prop = new Property(property.Name).Public()
                .OfType(property.PropertyType)
                .CanReadIf(property.CanRead)
                .CanWriteIf(property.CanWrite)
                .WithGetterBody(il =>
                {
                    // Getter IL: push this, make a virtual call to the core getter, and return the
                    // value it leaves on the stack. GetGetMethod(true) also finds non-public
                    // accessors.
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Callvirt, info.CoreProperty.GetGetMethod(true));
                    il.Emit(OpCodes.Ret);
                }).WithSetterBody(il =>
                {
                    // Setter IL: push this and the incoming value, then call the core setter. The
                    // value is argument 1 because argument 0 is this.
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Callvirt, info.CoreProperty.GetSetMethod(true));
                    il.Emit(OpCodes.Ret);
                });
            // Null when the base type has no property of this name. The property is then defined
            // without override or new.
            var baseTypeMember = info.ProxyGenerationInfo.BaseType.GetProperty(property.Name, AllInstanceMembers);
            if (baseTypeMember != null)
            {
                // A write-only property has no getter, so its setter decides. Non-public
                // accessors are returned here as well.
                var method = baseTypeMember.GetGetMethod(true) ?? baseTypeMember.GetSetMethod(true);
                // && binds tighter than ||, so this reads IsAbstract || (IsVirtual && !IsFinal).
                // For example, a base "public virtual int X" is overridden. A non-virtual
                // property, a sealed override, or an implicit interface implementation marked
                // virtual final gets New.
                if (method.IsAbstract || method.IsVirtual && !method.IsFinal)
                    prop = prop.Override();
                else
                    prop = prop.New();
            }
            // Nothing is emitted until this point. Both the accessor bodies and the override or
            // new choice are applied when the property is defined on the proxy type builder.
            info.ProxyGenerationInfo.ProxyTypeBuilder.Define(prop);
        }
    }
}

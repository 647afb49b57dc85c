/*
 * Generates a protected virtual core property of the same type for a property that has a storage
 * field. Its getter returns that field and its setter writes it. It runs after
 * StorageFieldGenerator, and CanBuild accepts only properties whose info already has StorageField
 * set. The defined property is stored in info.CoreProperty.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;
#endregion
namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
    public class CorePropertyForNonImplementedPropertyGenerator : BasePropertyGenerator
    {
        #region Fields and Properties
        protected override GenerationStage GenerationStage 
        {
            get { return GenerationStage.AbstractProxy; }
        }

        public override IEnumerable<Type> RunsAfter
        {
            get
            {
                yield return typeof(StorageFieldGenerator);
            }
        }
        #endregion

        #region Public and Protected Methods
        public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info)
        {
            if (!base.CanBuild(property, info))
            {
                return false;
            }

            return info.StorageField != null;
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
        {
            string corePropertyName = GetCorePropertyName(property, info);
            info.CoreProperty = info.ProxyGenerationInfo.ProxyTypeBuilder.Define(
                new Property(corePropertyName).Protected().Virtual().OfType(property.PropertyType)
                .WithGetterBody(il =>
                {
                    // Getter IL: load the proxy instance (argument 0), read the storage field from
                    // it, and return the value.
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldfld, info.StorageField);
                    il.Emit(OpCodes.Ret);
                })
                .WithSetterBody(il =>
                {
                    // Setter IL: argument 0 is the instance and argument 1 the incoming value,
                    // which is stored into the field.
                    il.Emit(OpCodes.Ldarg_0);
                    il.Emit(OpCodes.Ldarg_1);
                    il.Emit(OpCodes.Stfld, info.StorageField);
                    il.Emit(OpCodes.Ret);
                }));
        }
        #endregion
    }
}

/*
 * Builds the static access stub from a writable property's setter; GetSetMethod(true) also returns
 * a non-public setter.
 */
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators {
    public class StaticSetMethodGenerator : StaticAccessMethodGenerator {
        public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info) {
            return base.CanBuild(property, info) && property.CanWrite;
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info) {
            var sourceMethod = property.GetSetMethod(true);
            GenerateAccessMethod(sourceMethod, info);
        }
    }
}

/*
 * Per-property generation state: the builders for the core property, storage field and static
 * property field, each null until set.
 */
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators {
    public class PropertyGenerationInfo : MemberGenerationInfo, IPropertyGenerationInfo {
        public PropertyBuilder CoreProperty { get; set; }

        public FieldBuilder StorageField { get; set; }

        public FieldBuilder StaticPropertyFiled { get; set; }
    }
}

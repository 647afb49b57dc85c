/*
 * Property generation state that adds the core PropertyBuilder, a StorageField builder, and the
 * StaticPropertyFiled field builder.
 */
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
    public interface IPropertyGenerationInfo : IMemberGenerationInfo
    {
        PropertyBuilder CoreProperty { get; set; }
        FieldBuilder StorageField { get; set; }
        FieldBuilder StaticPropertyFiled { get; set; }
    }
}

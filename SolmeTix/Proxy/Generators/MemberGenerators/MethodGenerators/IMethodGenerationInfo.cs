/*
 * Method generation state that adds the core MethodBuilder and the StaticMethodFiled field
 * builder.
 */
using System.Reflection.Emit;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
    public interface IMethodGenerationInfo : IMemberGenerationInfo
    {
        MethodBuilder CoreMethod { get; set; }
        FieldBuilder StaticMethodFiled { get; set; }
    }
}

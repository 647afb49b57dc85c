/*
 * Defines a constructor on a TypeBuilder from the attributes, parameter types and body configured
 * through the fluent MethodBase.
 */
using System.Reflection.Emit;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Helpers
{
    public class Constructor : MethodBase<Constructor>
    {
        public Constructor()
            : base("ctor")
        {
        }

        public virtual ConstructorBuilder Define(TypeBuilder typeBuilder)
        {
            var methodBuilder = typeBuilder.DefineConstructor(Attributes, System.Reflection.CallingConventions.Standard, ParametersTypes);

            // Defines each configured parameter on the new constructor builder with its position
            // index.
            DefineParameters((paramBuilder, index) => paramBuilder.Define(methodBuilder, index));

            GenerateBody(methodBuilder.GetILGenerator());

            return methodBuilder;
        }
    }
}

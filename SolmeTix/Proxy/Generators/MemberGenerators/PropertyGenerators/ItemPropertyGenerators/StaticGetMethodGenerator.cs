/*
 * Builds the static access method for a property's getter, only when the property is readable, and
 * leaves the emitting to the base class.
 */
using System.Reflection;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators.ItemPropertyGenerators
{
    public class StaticGetMethodGenerator : StaticAccessMethodGenerator
    {
        public override bool CanBuild(PropertyInfo property, IPropertyGenerationInfo info)
        {
 	        return base.CanBuild(property, info) && property.CanRead;
        }

        public override void Build(PropertyInfo property, IPropertyGenerationInfo info)
        {
            // Passing true also returns a non-public getter, so private and protected getters are
            // handled too.
            MethodInfo methodInfo = property.GetGetMethod(true);
            this.GenerateAccessMethod(methodInfo, info);
        }
    }
}

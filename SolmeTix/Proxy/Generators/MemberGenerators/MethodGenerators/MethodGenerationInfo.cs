/*
 * Adds to the member generation state a MethodBuilder for the core method and a FieldBuilder for a
 * static method field.
 */
#region Using Directives

using System.Reflection.Emit;

#endregion

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators {
	public class MethodGenerationInfo : MemberGenerationInfo, IMethodGenerationInfo {
		#region IMethodGenerationInfo Members

		public MethodBuilder CoreMethod { get; set; }

		public FieldBuilder StaticMethodFiled { get; set; }

		#endregion
	}
}

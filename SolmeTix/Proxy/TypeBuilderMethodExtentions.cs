/*
 * Lets a TypeBuilder define members from the fluent helper descriptions, as in
 * typeBuilder.Define(new Field(...)...). Each overload checks both arguments with Guard.Null and
 * passes the type builder to the helper's own Define, returning the created Reflection.Emit
 * builder. The class is hidden from editor completion.
 */
using System.ComponentModel;
using System.Reflection.Emit;
using SolmeTix.Proxy.Helpers;
using SolmeTix.Utils;

namespace SolmeTix.Proxy
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class TypeBuilderMethodExtentions
	{
		public static MethodBuilder Define(this TypeBuilder typeBuilder, Method methodBuilder)
		{
			Guard.Null(() => typeBuilder);
			Guard.Null(() => methodBuilder);

			// The helper does the actual definition; this method adds only the null checks.
			return methodBuilder.Define(typeBuilder);
		}

		public static ConstructorBuilder Define(this TypeBuilder typeBuilder, Constructor constructorBuilder)
		{
			Guard.Null(() => typeBuilder);
			Guard.Null(() => constructorBuilder);

			return constructorBuilder.Define(typeBuilder);
		}

		public static FieldBuilder Define(this TypeBuilder typeBuilder, Field fieldBuilder)
		{
			Guard.Null(() => typeBuilder);
			Guard.Null(() => fieldBuilder);

			return fieldBuilder.Define(typeBuilder);
		}

		public static PropertyBuilder Define(this TypeBuilder typeBuilder, Property propertyBuilder)
		{
			Guard.Null(() => typeBuilder);
			Guard.Null(() => propertyBuilder);

			return propertyBuilder.Define(typeBuilder);
		}

		public static EventBuilder Define(this TypeBuilder typeBuilder, Event eventBuilder)
		{
			Guard.Null(() => typeBuilder);
			Guard.Null(() => eventBuilder);

			return eventBuilder.Define(typeBuilder);
		}
	}
}

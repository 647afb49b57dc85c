using System;
using System.Linq;
using System.Reflection;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.MethodGenerators
{
	public abstract class BaseMethodGenerator : BaseMemberGenerator<MethodInfo, IMethodGenerationInfo>
	{
		protected string GetCoreMethodName(MethodInfo method, IMethodGenerationInfo info)
		{
			// The member index keeps names unique across overloads and repeated names, e.g. method
			// "Save" at index 3 gives "~Save3". The "~" prefix cannot occur in a C# identifier, so
			// it cannot clash with user members.
			return "~{0}{1}".FormatWith(method.Name, info.CurrentMemberIndex);
		}

		protected string GetStaticMethodName(MethodInfo method, IMethodGenerationInfo info)
		{
			return "{0}Method".FormatWith(GetCoreMethodName(method, info));
		}

		/// <summary>
		/// Returns null when no base method with the same name, parameter types and return type
		/// exists. For interface methods the explicit implementation name is tried first. A private
		/// method, which the proxy cannot call, is not taken, as private property accessors are not.
		/// </summary>
		protected MethodInfo GetBaseTypeMethodImplementation(MethodInfo method, IMethodGenerationInfo info)
		{
			var baseType = info.ProxyGenerationInfo.BaseType;
			if (method.DeclaringType.IsInterface)
			{
				var implementation = baseType.GetMethod(
					GetInterfaceImplementationName(method),
					AllInstanceMembers,
					null,
					method.GetParameters().Select(x => x.ParameterType).ToArray(),
					null);

				if (implementation != null && !implementation.IsPrivate) return implementation;
			}
			var baseTypeMethod = baseType.GetMethod(
				method.Name,
				AllInstanceMembers,
				null,
				method.GetParameters().Select(x => x.ParameterType).ToArray(),
				null);

			if (baseTypeMethod == null || baseTypeMethod.IsPrivate) return null;

			// A same-signature method that differs only in return type is not treated as an
			// implementation.
			if (method.ReturnType != baseTypeMethod.ReturnType) return null;

			return baseTypeMethod;
		}

		public override string Context
		{
			get { return "MethodGenerator"; }
		}
	}
}

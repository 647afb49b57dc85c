/*
 * Base class for property generators. It derives the generated member names from the property name
 * plus info.CurrentMemberIndex, and finds the base type property a proxy can reuse.
 */
using System;
using System.Reflection;

using SolmeTix.Proxy.Helpers;

namespace SolmeTix.Proxy.Generators.MemberGenerators.PropertyGenerators
{
	public abstract class BasePropertyGenerator : BaseMemberGenerator<PropertyInfo, IPropertyGenerationInfo>
	{
		/// <summary>
		/// For example, property Title at member index 2 gives "~Title2", and its static accessors
		/// are "~~Title2Getter" and "~~Title2Setter".
		/// </summary>
		protected string GetCorePropertyName(PropertyInfo property, IPropertyGenerationInfo info)
		{
			return "~{0}{1}".FormatWith(property.Name, info.CurrentMemberIndex);
		}

		protected string GetStaticGetMethodName(PropertyInfo property, IPropertyGenerationInfo info)
		{
			return "~{0}Getter".FormatWith(GetCorePropertyName(property, info));
		}

		protected string GetStaticSetMethodName(PropertyInfo property, IPropertyGenerationInfo info)
		{
			return "~{0}Setter".FormatWith(GetCorePropertyName(property, info));
		}

		/// <summary>
		/// Returns null when no usable base property exists. For an interface property, the
		/// interface implementation name is tried first and the plain name second. A match is
		/// rejected when it lacks an accessor the requested property has, or when its type differs.
		/// </summary>
		protected PropertyInfo GetBaseTypePropertyImplementation(PropertyInfo property, IPropertyGenerationInfo info)
		{
			var baseType = info.ProxyGenerationInfo.BaseType;
			PropertyInfo baseTypeProperty = null;

			if (property.DeclaringType.IsInterface)
			{
				baseTypeProperty = baseType.GetProperty(GetInterfaceImplementationName(property), AllInstanceMembers);
			}
			if (baseTypeProperty == null) baseTypeProperty = baseType.GetProperty(property.Name, AllInstanceMembers);
			if (baseTypeProperty == null) return null;
			if (property.CanRead && !baseTypeProperty.CanRead) return null;
			if (property.CanWrite && !baseTypeProperty.CanWrite) return null;
			if (property.PropertyType != baseTypeProperty.PropertyType) return null;
			// GetGetMethod(true) and GetSetMethod(true) return non-public accessors as well, so a
			// private accessor is found and rejected by this check.
			var getter = baseTypeProperty.GetGetMethod(true);
			// A match with a private getter or a private setter is rejected even when the
			// requested property does not use that accessor.
			if (getter != null && getter.IsPrivate) return null;
			var setter = baseTypeProperty.GetSetMethod(true);
			if (setter != null && setter.IsPrivate) return null;
			return baseTypeProperty;
		}

		public override string Context
		{
			get { return "PropertyGenerator"; }
		}
	}
}

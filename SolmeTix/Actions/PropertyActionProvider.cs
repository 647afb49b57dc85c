/*
 * Shared matching for property-based action providers. The key must equal the property name. A
 * related closed action type is accepted when its entity argument relates to ENTITY in either
 * direction through Is and its property argument equals PROPERTY. Its arguments then close the
 * parent or child definition, and the action is built by reflection with the property name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SolmeTix.Actions
{
	internal abstract class PropertyActionProvider<ENTITY, PROPERTY> : GenericActionProvider
	{
		protected readonly PropertyInfo property;

		public PropertyActionProvider(PropertyInfo property)
		{
			this.property = property;
		}

		protected abstract Type ChildActionDef
		{
			get;
		}

		protected abstract Type ParentActionDef
		{
			get;
		}

		protected override Type GetExtraActionType(Type[] args)
		{
			// Example: an interface entity, or an abstract class whose property getter is
			// abstract, closes ParentActionDef; a concrete class closes ChildActionDef.
			if (IsBaseProperty(property.Name, args[0]))
				return ParentActionDef.MakeGenericType(args);
			return ChildActionDef.MakeGenericType(args);
		}

		protected override IAction BuildExtraAction(Type actionType)
		{
			// Activator needs a public constructor taking one string, or it throws
			// MissingMethodException.
			return (IAction)Activator.CreateInstance(actionType, new object[] { property.Name });
		}

		protected override bool IsExpectedExtraAction(Type[] args)
		{
			return (args[0].Is(typeof(ENTITY)) || typeof(ENTITY).Is(args[0])) && args[1] == typeof(PROPERTY);
		}

		protected override bool IsExpectedKey(string key)
		{
			return property.Name == key;
		}

		static bool IsBaseProperty(string propertyName, Type objectType)
		{
			if (objectType.IsInterface)
				return true;
			if (!objectType.IsAbstract)
				return false;
			var prop = objectType.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			if (prop.GetGetMethod(true).IsAbstract)
				return true;
			return false;
		}
	}

	internal abstract class PropertyAccessActionProvider<ENTITY, PROPERTY> : PropertyActionProvider<ENTITY, PROPERTY>
	{
		public PropertyAccessActionProvider(PropertyInfo property)
			: base(property)
		{
		}

		protected override bool IsExpectedExtraAction(Type[] args)
		{
			if (!base.IsExpectedExtraAction(args))
				return false;
			// The entity type must also have an instance property of this name whose type is
			// exactly the property argument.
			return IsValidPropertyName(property.Name, args[1], args[0]);
		}

		static bool IsValidPropertyName(string propertyName, Type propertyType, Type objectType)
		{
			var properties = objectType.GetInstanceProperties(propertyName);
			return properties.Any(x => propertyType == x.PropertyType);
		}
	}
}

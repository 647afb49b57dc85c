/*
 * Gets and sets a named property on entities of a given type through untyped calls. The get and
 * set delegates start as the Default methods. On first use these search the type hierarchy, build
 * a typed PropertyGetter or PropertySetter by reflection, replace the delegate, and forward the
 * call. Each typed accessor resolves an action from ActionManager.Current on first use. When none
 * is registered it falls back to a reflection-based action built from the property's accessor
 * methods.
 */
using System;
using System.Reflection;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Actions;
using SolmeTix.Utils;
using System.Linq.Expressions;

namespace SolmeTix.Entities.Mappings
{
	public class MemberAccessor : IMemberAccessor
	{
		#region Types
		protected class PropertyGetter<ENTITY, PROPERTY> : IGetter
		{
			public PropertyGetter(string propertyName)
			{
				Guard.Null(() => propertyName);

				// The lookup is deferred to the first Get. If no action is registered under the
				// name, a reflection action is used instead.
				_accessor = new LazyProperty<IGetPropertyAction<ENTITY, PROPERTY>>(
					() => ActionManager.Current.GetAction<IGetPropertyAction<ENTITY, PROPERTY>>(propertyName) ?? new ReflectionGetPropertyAction<ENTITY, PROPERTY>(propertyName));

				_propertyName = propertyName;
			}

			#region Members

			private readonly LazyProperty<IGetPropertyAction<ENTITY, PROPERTY>> _accessor;

			private string _propertyName;

			#endregion Members

			#region Methods

			public virtual object Get(object target)
			{
				// The target must be an ENTITY, or this cast throws.
				return _accessor.Value.GetValueCore((ENTITY)target);
			}

			#endregion Methods
		}

		protected class PropertySetter<ENTITY, PROPERTY> : ISetter
		{
			public PropertySetter(string propertyName)
			{
				Guard.Null(() => propertyName);
				 
				_accessor = new LazyProperty<ISetPropertyAction<ENTITY, PROPERTY>>(
					 () => ActionManager.Current.GetAction<ISetPropertyAction<ENTITY, PROPERTY>>(propertyName) ?? new ReflectionSetPropertyAction<ENTITY, PROPERTY>(propertyName));
				
				_propertyName = propertyName;
			}

			#region Members

			private LazyProperty<ISetPropertyAction<ENTITY, PROPERTY>> _accessor;

			private string _propertyName;

			#endregion Members

			#region Methods

			public virtual void Set(object target, object value)
			{
				// Both the target and the value must match the typed parameters, or these casts
				// throw.
				_accessor.Value.SetValueCore((ENTITY)target, (PROPERTY)value);
			}

			#endregion Methods
		}

		protected interface IGetter
		{
			object Get(object target);
		}

		protected interface ISetter
		{
			void Set(object target, object value);
		}
		#endregion Types

		#region Constructors

		public MemberAccessor(Type entityType, string propertyName)
		{
			Guard.Null(() => entityType);
			Guard.Null(() => propertyName);

			_entityType = entityType;
			_propertyName = propertyName;

			// Both delegates start with the search methods and are replaced on the first
			// successful call.
			_getValue = DefaultGetValue;
			_setValue = DefaultSetValue;
		}

		#endregion Constructors

		#region Methods

		private object DefaultGetValue(object entity)
		{
			// For example, if Derived inherits property P from Base, Derived does not declare P.
			// The search then recurses with (Base, P, Base), finds the declaration, and builds
			// PropertyGetter<Base, P>, which accepts a Derived target.
			var getter = GetGetterOrNull(_entityType, _propertyName, _entityType);
			if (getter == null)
				throw new Exception("Property {0}.{1} not found".FormatWith(_entityType, _propertyName));
			// Only a successful lookup replaces the delegate. If the property is missing, every
			// call repeats the search and throws.
			_getValue = getter.Get;
			return _getValue(entity);
		}

		private void DefaultSetValue(object entity, object value)
		{
			var setter = GetSetterOrNull(_entityType, _propertyName, _entityType);
			if (setter == null)
				throw new Exception("Property {0}.{1} not found".FormatWith(_entityType, _propertyName));
			_setValue = setter.Set;
			_setValue(entity, value);
		}

		private IGetter GetGetterOrNull(Type type, string propertyName, Type requestedType)
		{
			// This ends the recursion at object. Interfaces have a null BaseType, so their
			// recursion also stops here.
			if (type == typeof(object) || type == null) 
				return null;

			var prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			// Only readable declarations count. A property declared without a getter sends the
			// search on to the base type and then to the interfaces.
			if (prop != null && prop.CanRead)
				return CreateGetter(requestedType, propertyName, prop.PropertyType);

			// otherwise for inherited interfaces
			var getter = GetGetterOrNull(type.BaseType, propertyName, type.BaseType);
			if (getter == null)
			{
				var interfaces = type.GetInterfaces();
				for (int i = 0; getter == null && i < interfaces.Length; ++i)
					getter = GetGetterOrNull(interfaces[i], propertyName, requestedType);
			}
			return getter;
		}

		private ISetter GetSetterOrNull(Type type, string propertyName, Type requestedType)
		{
			if (type == typeof(object) || type == null)
				return null;

			var prop = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			// Unlike the getter search, any declared property matches here. If no action is
			// registered for a property without a setter, it ends up with the no-op setter below.
			if (prop != null)
				return CreateSetter(requestedType, propertyName, prop.PropertyType);

			// otherwise for inherited interfaces
			var setter = GetSetterOrNull(type.BaseType, propertyName, type.BaseType);
			if (setter == null)
			{
				var interfaces = type.GetInterfaces();
				for (int i = 0; setter == null && i < interfaces.Length; ++i)
					setter = GetSetterOrNull(interfaces[i], propertyName, requestedType);
			}
			return setter;
		}

		protected virtual IGetter CreateGetter(Type type, string propertyName, Type propertyType)
		{
			var genericType = typeof(PropertyGetter<,>).MakeGenericType(type, propertyType);
			// This requires the (string) constructor of the closed PropertyGetter type.
			return Activator.CreateInstance(genericType, propertyName) as IGetter;
		}

		protected virtual ISetter CreateSetter(Type type, string propertyName, Type propertyType)
		{
			var genericType = typeof(PropertySetter<,>).MakeGenericType(type, propertyType);
			return Activator.CreateInstance(genericType, propertyName) as ISetter;
		}
		#endregion Methods

		#region Members

		private readonly Type _entityType;

		private readonly string _propertyName;

		#endregion Members

		/// <summary>
		/// The accessor is only reachable through IMemberAccessor. The call goes to whichever
		/// delegate is current: either the search or the cached getter.
		/// </summary>
		object IMemberAccessor.GetValue(object entity)
		{
			return _getValue(entity);
		}

		void IMemberAccessor.SetValue(object entity, object value)
		{
			_setValue(entity, value);
		}
		
		private Func<object, object> _getValue;

		private Action<object, object> _setValue;

		#region Nested classes

		private class ReflectionGetPropertyAction<ENTITY, PROPERTY> : GetPropertyAction<ENTITY, PROPERTY>
		{
			#region Services

			private static PropertyInfo GetProperty(string propertyName)
			{
				return typeof(ENTITY).GetPropertyEx(propertyName);
			}

			private static Func<ENTITY, PROPERTY> ExtractGetter(string propertyName)
			{
				var prop = GetProperty(propertyName);
				var getMethod = prop.GetGetMethod(true);
				// A property without a get method reads as default(PROPERTY), such as null or 0.
				if (getMethod == null)
					return x => default(PROPERTY);
				else
					return (Func<ENTITY, PROPERTY>)Delegate.CreateDelegate(typeof(Func<ENTITY, PROPERTY>), getMethod);
			}

			#endregion Services

			#region Constructors

			public ReflectionGetPropertyAction(string propertyName)
				: base(ExtractGetter(propertyName), GetProperty(propertyName))
			{
			}

			#endregion Constructors
		}

		private class ReflectionSetPropertyAction<ENTITY, PROPERTY> : SetPropertyAction<ENTITY, PROPERTY>
		{
			#region Services

			private static PropertyInfo GetProperty(string propertyName)
			{
				return typeof(ENTITY).GetPropertyEx(propertyName);
			}

			private static Action<ENTITY, PROPERTY> ExtractSetter(string propertyName)
			{
				var prop = GetProperty(propertyName);

				var setMethod = prop.GetSetMethod(true);
				if (setMethod == null)
					return (x, y) => { };
				return (Action<ENTITY, PROPERTY>)Delegate.CreateDelegate(typeof(Action<ENTITY, PROPERTY>), setMethod);
			}

			#endregion Services

			#region Constructors

			public ReflectionSetPropertyAction(string propertyName)
				: base(ExtractSetter(propertyName), GetProperty(propertyName))
			{

			}

			#endregion Constructors
		}
		
		#endregion Nested classes
	}
}

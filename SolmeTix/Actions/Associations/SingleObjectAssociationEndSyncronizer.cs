/*
 * Keeps a single-valued reference property in step when the other end of an association changes.
 * Add stores the given value in the property. Remove clears the property only while it still holds
 * that same instance. Calls with a null entity are ignored. Each entity type gets its own strongly
 * typed InnerSyncronizer, built once by reflection and cached. A proxy shares the cache entry of
 * its base type.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Aspects;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Associations
{
	/// <summary>
	/// Syncronizer inner property with the other association end
	/// </summary>
	public class SingleObjectAssociationEndSyncronizer : IAssociationEndSyncronizer
	{
		private PropertyInfo _property;
		private IActionManager _actionManager;

		public SingleObjectAssociationEndSyncronizer(PropertyInfo property, IActionManager actionManager)
		{
			_property = property;
			_actionManager = actionManager;
		}

		/// <summary>
		/// Cache keyed by the resolved entity type, so the reflection and the action lookups run
		/// once per type. Later calls for that type reuse the typed instance.
		/// </summary>
		Dictionary<Type, IAssociationEndSyncronizer> innerSyncs = new Dictionary<Type, IAssociationEndSyncronizer>();

		private Type GetEntityType(object entity)
		{
			// A proxy resolves to its base type, so the property lookup and the cache key use the
			// entity type rather than the proxy type.
			if (entity is IProxy)
				return ((IProxy)entity).GetBaseType();
			return entity.GetType();
		}

		public void Add(object entity, object value)
		{
			if (entity == null)
				return;
			var innerSync = GetSyncronizer(entity);
			innerSync.Add(entity, value);
		}

		public void Remove(object entity, object value)
		{
			if (entity == null)
				return;
			var innerSync = GetSyncronizer(entity);
			innerSync.Remove(entity, value);
		}

		private IAssociationEndSyncronizer GetSyncronizer(object entity)
		{
			Type entityType = GetEntityType(entity);
			return innerSyncs.FindOrAdd(entityType,
				() =>
				{
					// The property is looked up by name on the entity's own type. Its declaring
					// type and property type become the generic arguments, so the getter and
					// setter actions match that type.
					PropertyInfo property = entityType.GetPropertyEx(_property.Name);
					Type genericType = typeof(InnerSyncronizer<,>).MakeGenericType(property.DeclaringType, property.PropertyType);
					return (IAssociationEndSyncronizer)Activator.CreateInstance(genericType, _property.Name, _actionManager);
				});
		}

		private class InnerSyncronizer<ENTITY, PROPERTY> : IAssociationEndSyncronizer
			where PROPERTY: class
		{
			private IGetPropertyAction<ENTITY, PROPERTY> _getter;
			private ISetPropertyAction<ENTITY, PROPERTY> _setter;

			public InnerSyncronizer(string propertyName, IActionManager actionManager)
			{
				_getter = actionManager.GetAction<IGetPropertyAction<ENTITY, PROPERTY>>(propertyName);
				_setter = actionManager.GetAction<ISetPropertyAction<ENTITY, PROPERTY>>(propertyName);
			}

			public void Add(object entity, object value)
			{
				ENTITY origin = (ENTITY)entity;
				if (value == null)
					_setter.Execute(new SetPropertyActionArgs<ENTITY, PROPERTY>(origin, null));
				else
					_setter.Execute(new SetPropertyActionArgs<ENTITY, PROPERTY>(origin, (PROPERTY)value));
			}

			public void Remove(object entity, object value)
			{
				ENTITY origin = (ENTITY)entity;
				PROPERTY innerValue = _getter.GetValueCore(origin);
				// The property is cleared only when it holds the very instance being removed. If
				// the entity holds B and Remove(entity, A) is called, B stays in place.
				if (!ReferenceEquals(value, innerValue))
					return;
				_setter.Execute(new SetPropertyActionArgs<ENTITY, PROPERTY>(origin, null));
			}
		}
	}
}

/*
 * Adds items to and removes items from a collection-valued property of an entity, so that one end
 * of an association stays in step. The outer class holds only the property name and an action
 * manager. For each resolved entity type it builds and caches an InnerSyncronizer, closed over the
 * property's declaring type, the property type and the element type, and forwards every call to
 * it. The inner class reads the collection through a property getter action and changes it only
 * when the value implements ICollection of the element type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions.Associations
{
	/// <summary>
	/// Синхронизмтор конца ассоциации, представленной в виде свойства
	/// </summary>
	public class CollectionAssociationEndSyncronizer : IAssociationEndSyncronizer
	{
		PropertyInfo _property = null;
		IActionManager _actionManager = null;

		public CollectionAssociationEndSyncronizer(PropertyInfo property, IActionManager actionManager)
		{
			_property = property;
			_actionManager = actionManager;
		}

		/// <summary>
		/// A proxy reports its base type, so a proxy and the type it stands for share one cached
		/// synchronizer and one property lookup.
		/// </summary>
		Type GetEntityType(object entity)
		{
			return entity is Aspects.IProxy ? ((Aspects.IProxy)entity).GetBaseType() : entity.GetType();
		}

		public void Add(object entity, object value)
		{
			// A null entity or value is ignored without error.
			if (entity == null || value == null)
			{
				return;
			}
			var syncronizer = GetSyncronizer(entity);
			syncronizer.Add(entity, value);
		}

		public void Remove(object entity, object value)
		{
			if (entity == null || value == null)
			{
				return;
			}
			var syncronizer = GetSyncronizer(entity);
			syncronizer.Remove(entity, value);
		}

		/// <summary>
		/// Filled lazily by GetSyncronizer, with one entry per resolved entity type.
		/// </summary>
		Dictionary<Type, IAssociationEndSyncronizer> syncronizers = new Dictionary<Type, IAssociationEndSyncronizer>();
		IAssociationEndSyncronizer GetSyncronizer(object entity)
		{
			var entityType = GetEntityType(entity);
			return syncronizers.FindOrAdd(entityType, () =>
			{
				// The property is found again by name on the concrete type, and its declaring type
				// becomes TYPE. For example, a List<Order> property declared on Customer gives
				// InnerSyncronizer<Customer, List<Order>, Order>.
				var property = entityType.GetPropertyEx(_property.Name);
				var syncronizerType = typeof(InnerSyncronizer<,,>).MakeGenericType(property.DeclaringType, property.PropertyType, property.PropertyType.GetGenericArgument(typeof(IEnumerable<>)));
				// The arguments must match the InnerSyncronizer(string, IActionManager)
				// constructor.
				return (IAssociationEndSyncronizer)Activator.CreateInstance(syncronizerType, _property.Name, _actionManager);
			});
		}

		class InnerSyncronizer<TYPE, PROPERTY, ITEM> : IAssociationEndSyncronizer
			where PROPERTY : IEnumerable<ITEM>
		{
			IGetPropertyAction<TYPE, PROPERTY> getter = null;

			public InnerSyncronizer(string propertyName, IActionManager actionManager)
			{
				// The getter is resolved once, when the inner synchronizer is created, and then
				// reused for every call.
				getter = actionManager.GetAction<IGetPropertyAction<TYPE, PROPERTY>>(propertyName);
			}

			public void Add(object entity, object value)
			{
				TYPE concreteEntity = (TYPE)entity;
				// If the property value is null or is not an ICollection<ITEM> (for example a
				// plain IEnumerable), Add changes nothing.
				var collection = getter.Execute(concreteEntity) as ICollection<ITEM>;
				if (collection == null)
				{
					return;
				}
				collection.Add((ITEM)value);
			}

			public void Remove(object entity, object value)
			{
				TYPE concreteEntity = (TYPE)entity;
				var collection = getter.Execute(concreteEntity) as ICollection<ITEM>;
				if (collection == null)
				{
					return;
				}
				// The bool returned by ICollection.Remove is ignored, so removing an absent item
				// is silent.
				collection.Remove((ITEM)value);
			}
		}
	}
}

/*
 * Member accessor for collection properties whose setter aggregates the assigned collection with
 * its owner entity. CreateSetter closes CollectionPropertySetter over the entity type, the
 * property type and the IEnumerable<> item type. Each setter builds one CollectionModifier from
 * the property name and ActionManager.Current, and Set first assigns the value through the base
 * setter and then aggregates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions;

namespace SolmeTix.Entities.Mappings
{
    class CollectionAccessor : MemberAccessor
    {
        public CollectionAccessor(Type entityType, string propertyName) : base(entityType, propertyName) { }

        protected override ISetter CreateSetter(Type type, string propertyName, Type propertyType)
        {
            var collType = typeof(CollectionPropertySetter<,,>).MakeGenericType(type, propertyType, propertyType.GetGenericArgument(typeof(IEnumerable<>)));
            return Activator.CreateInstance(collType, propertyName) as ISetter ;
        }

        protected class CollectionPropertySetter<ENTITY, PROPERTY, ITEM> : PropertySetter<ENTITY, PROPERTY>
        {
            CollectionModifier<ENTITY, ITEM> _collectionModifier;

            public CollectionPropertySetter(string propertyName)
                : base(propertyName)
            {
                // ActionManager.Current is read once, when the setter is constructed, not on each
                // Set.
                _collectionModifier = new CollectionModifier<ENTITY, ITEM>(propertyName, ActionManager.Current);
            }

            public override void Set(object target, object value)
            {
                base.Set(target, value);
                this.Aggregate((ENTITY)target, value as IAggregatableCollection<ITEM>);
            }

            public void Aggregate(ENTITY owner, IAggregatableCollection<ITEM> collection)
            {
                // Values that are null, not aggregatable, or already aggregated are left
                // untouched.
                if (collection == null) return;
                if (collection.IsAggregated) return;

                collection.Aggregate(owner, _collectionModifier);
            }

            
        }

    }


}

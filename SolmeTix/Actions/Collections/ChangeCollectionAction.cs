/*
 * Wraps a delegate that takes a collection, an index and an item as an executable
 * collection-change action bound to one reflected property. Executing it unpacks the args and
 * returns the delegate's boolean result. The property members read the name and attributes from
 * the stored PropertyInfo.
 */
using SolmeTix.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
namespace SolmeTix.Actions.Collections
{
    abstract class ChangeCollectionAction<TYPE, ITEM> : ExecutableAction<ChangeCollectionActionArgs<TYPE, ITEM>, bool>, IChangeCollectionAction<TYPE, ITEM>
    {
        readonly Func<IAggregatedCollection<ITEM>, int, ITEM, bool> _action;

        protected Func<IAggregatedCollection<ITEM>, int, ITEM, bool> ActionCore
        {
            get { return _action; }
        }

        public ChangeCollectionAction(Func<IAggregatedCollection<ITEM>, int, ITEM, bool> action, PropertyInfo property)
        {
            Guard.Null(() => action);
            Guard.Null(() => property);
            _action = action;
            this.Property = property;
        }

        protected override bool ExecuteCore(ChangeCollectionActionArgs<TYPE, ITEM> args)
        {
            return _action(args.Collection, args.Index, args.Item);
        }

        #region IObjectPropertyAction Members

        public string PropertyName
        {
            get { return Property.Name; }
        }

        public PropertyInfo Property { get; private set; }

        public IEnumerable<Attribute> PropertyAttributes
        {
            // Passing true includes inherited attributes, and the cast turns the returned object
            // array into a typed sequence.
            get { return Property.GetCustomAttributes(true).Cast<Attribute>(); }
        }
        #endregion
    }
}

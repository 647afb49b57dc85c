/*
 * Removes an item from a collection property declared on a base type by handing the call to the
 * action registered for the owner's concrete type. The base class builds and caches one wrapper
 * per owner type from WrapperType, closing it over the type that declares the property.
 * RemoveItemCore reads the owner from the aggregated collection, gets that wrapper and calls the
 * concrete action's RemoveItemCore through it.
 */
using SolmeTix.Proxy;
using SolmeTix.Validation;
using SolmeTix.Utils;
using System;
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    [SkipTuning]
    class RemoveCollectionItemActionForBaseClass<TYPE, ITEM> : ChangeCollectionActionForBaseClass<TYPE, ITEM>, IRemoveCollectionItemAction<TYPE, ITEM>
    {
        public RemoveCollectionItemActionForBaseClass(string propertyName)
            : base(propertyName)
        {}

        

        protected override Type WrapperType
        {
            get
            {
                // An open generic definition that the base class closes with TYPE, ITEM and the
                // declaring type, in that order.
                return typeof(RemoveItemActionWrapper<>);
            }
        }

        /// <summary>
        /// The collection must be an IAggregatedCollection&lt;ITEM&gt;; otherwise aggregatedCollection is null and
        /// reading Owner throws.
        /// </summary>
        bool IRemoveCollectionItemAction<TYPE, ITEM>.RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
        {
            var aggregatedCollection = collection as IAggregatedCollection<ITEM>;
            Type type = aggregatedCollection.Owner.GetType();
            // The cast relies on WrapperType giving a RemoveItemActionWrapper, which implements
            // IRemoveItemActionWrapper.
            return ((IRemoveItemActionWrapper)GetWrapper(type)).RemoveItemCore(collection, index, item);
        }

        private class RemoveItemActionWrapper<T> : ActionWrapper<T>, IRemoveItemActionWrapper where T : TYPE
        {
            /// <summary>
            /// The action for the concrete owner type T is fetched from the action manager by
            /// property name.
            /// </summary>
            public RemoveItemActionWrapper(IActionManager actionManager, string propertyName)
                : base(actionManager.GetAction<IRemoveCollectionItemAction<T, ITEM>>(propertyName))
            { }

            public bool RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item)
            {
                // The constructor fetched _action as IRemoveCollectionItemAction<T, ITEM>, so this
                // downcast matches it.
                return ((IRemoveCollectionItemAction<T, ITEM>)_action).RemoveItemCore(collection, index, item);
            }
        }

        protected interface IRemoveItemActionWrapper : IActionWrapper
        {
            bool RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
        }
    }
}

/*
 * Lazily binds an add-item delegate to the add-collection-item action of the named property. The
 * action is looked up on the first call, and the delegate then replaces itself so that later calls
 * only wrap arguments and execute that action.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    class AdderLoader<TYPE, ITEM>
    {
        string propertyName;
        
        public Func<IEnumerable<ITEM>, int, ITEM, bool> AddItem;

        public AdderLoader(string propertyName, IActionManager actionManager)
        {
            this.propertyName = propertyName;
            this.AddItem = (collection, index, item) =>
            {
                var action = actionManager.GetAction<IAddCollectionItemAction<TYPE, ITEM>>(propertyName);
                this.AddItem = (collection_, index_, item_) =>
                {
                    // The collection must actually be an IAggregatedCollection<ITEM>. Otherwise
                    // the cast throws InvalidCastException.
                    return action.Execute(new ChangeCollectionActionArgs<TYPE, ITEM>((IAggregatedCollection<ITEM>)collection_, index_, item_));
                };
                return this.AddItem(collection, index, item);
            };
        }
    }
}

/*
 * Extends IChangeCollectionAction with AddItemCore, which takes a collection, an index and an item
 * and returns a bool.
 */
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    public interface IAddCollectionItemAction<TYPE, ITEM>
        : IChangeCollectionAction<TYPE, ITEM>
    {
        bool AddItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
        
    }
}

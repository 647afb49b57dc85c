/*
 * Extends IChangeCollectionAction with RemoveItemCore, which takes a collection, an index and an
 * item and returns a bool.
 */
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    public interface IRemoveCollectionItemAction<TYPE, ITEM>
        : IChangeCollectionAction<TYPE, ITEM>
    {
        bool RemoveItemCore(IEnumerable<ITEM> collection, int index, ITEM item);
        
    }
}

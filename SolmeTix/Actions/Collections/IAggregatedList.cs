/*
 * Combines IList with IAggregatedCollection and adds bool-returning InsertItem and RemoveItemAt by
 * index.
 */
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    public interface IAggregatedList<ITEM> : IList<ITEM>, IAggregatedCollection<ITEM>
    {
        bool InsertItem(int index, ITEM item);
        bool RemoveItemAt(int index);
    }
}

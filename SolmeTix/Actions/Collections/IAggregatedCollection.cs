/*
 * An ICollection that also exposes an owner object, an inner collection, and AddItem and
 * RemoveItem methods that return bool.
 */
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    public interface IAggregatedCollection<ITEM>
        : ICollection<ITEM>
    {
        object Owner { get; }
        ICollection<ITEM> Inner { get; }

        bool AddItem(ITEM item);
        bool RemoveItem(ITEM item);
    }
}

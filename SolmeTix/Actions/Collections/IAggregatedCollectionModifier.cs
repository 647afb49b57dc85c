/*
 * Declares bool-returning add and remove operations on an IAggregatedCollection, plus index-based
 * insert and remove-at operations on an IAggregatedList.
 */
namespace SolmeTix.Actions.Collections
{
    public interface IAggregatedCollectionModifier<ITEM>
    {
        bool AddItem(IAggregatedCollection<ITEM> collection, ITEM item);
        bool RemoveItem(IAggregatedCollection<ITEM> collection, ITEM item);

        bool InsertItem(IAggregatedList<ITEM> list, int index, ITEM item);
        bool RemoveItemAt(IAggregatedList<ITEM> list, int index);
    }
}

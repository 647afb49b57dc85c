/*
 * Adds FireCollectionChanged, taking an action, an item and an index, to INotifyCollectionChanged.
 */
using System.Collections.Specialized;

namespace SolmeTix
{
    public interface INotifyCollectionChangedEx : INotifyCollectionChanged
    {
        void FireCollectionChanged(NotifyCollectionChangedAction action, object item, int index);
    }
}

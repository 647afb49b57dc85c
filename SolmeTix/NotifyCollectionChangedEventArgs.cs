using System;

namespace SolmeTix
{
    /// <summary>
    /// Data of a collection change: the action, the item and its index.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, object item, int index)
        {
            Action = action;
            Item = item;
            Index = index;
        }

        public NotifyCollectionChangedAction Action { get; private set; }
        public object Item { get; private set; }
        public int Index { get; private set; }
    }
}

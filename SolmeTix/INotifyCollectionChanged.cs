using System.Collections.Specialized;

namespace SolmeTix
{
    /// <summary>
    /// Provides a mechanism for notifying clients that dynamic changes to a collection have occurred.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        /// <summary>
        /// Raised after the collection has changed.
        /// </summary>
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}

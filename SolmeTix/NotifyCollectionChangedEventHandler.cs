/*
 * Handler signature for collection-change events: a sender plus event arguments.
 */
namespace SolmeTix
{
    public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}

/*
 * Collection change kinds: add, remove, replace, move and reset, numbered 0 to 4.
 */
namespace SolmeTix
{
    public enum NotifyCollectionChangedAction
    {
        Add = 0,
        Remove = 1,
        Replace = 2,
        Move = 3,
        Reset = 4,
    }
}

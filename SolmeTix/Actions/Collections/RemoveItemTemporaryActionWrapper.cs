namespace SolmeTix.Actions.Collections
{
    internal partial class RemoveItemTemporaryActionWrapper<T, P, I> : ChangeCollectionTemporaryActionWrapper<T, P, I>, IRemoveCollectionItemAction<I, P> where T : I {
        /// <summary>
        /// Only rebinds the remove action's item type from T to I.
        /// </summary>
        public RemoveItemTemporaryActionWrapper(IRemoveCollectionItemAction<T, P> action) : base (action)
        { }
    }
}

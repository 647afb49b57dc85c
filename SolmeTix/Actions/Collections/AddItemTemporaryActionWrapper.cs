using System;
using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    class AddItemTemporaryActionWrapper<T, P, I> : ChangeCollectionTemporaryActionWrapper<T, P, I>, IAddCollectionItemAction<I, P>
        where T : I
    {
        public AddItemTemporaryActionWrapper(IAddCollectionItemAction<T, P> action) : base(action) { }

        /// <summary>
        /// Throws on every call, so callers must not reach AddItemCore through this wrapper.
        /// </summary>
        public bool AddItemCore(IEnumerable<P> collection, int index, P item)
        {
            throw new System.NotImplementedException("Отсутствует реализация метода!");
        }
    }
}

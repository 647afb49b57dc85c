using System.Collections.Generic;

namespace SolmeTix.Actions.Collections
{
    internal partial class RemoveItemTemporaryActionWrapper<T, P, I>
    {
        /// <summary>
        /// Throws on every call, so callers must not reach RemoveItemCore through this wrapper.
        /// </summary>
        public bool RemoveItemCore(IEnumerable<P> collection, int index, P item)
        {
            throw new System.NotImplementedException("Отсутствует реализация метода!");
        }
    }
}

using System;

namespace SolmeTix.Actions.Collections
{
    abstract partial class ChangeCollectionTemporaryActionWrapper<T, P, I>
    {
        public bool Execute(ChangeCollectionActionArgs<I, P> actionArgs)
        {
            throw new InvalidOperationException();
        }
    }
}

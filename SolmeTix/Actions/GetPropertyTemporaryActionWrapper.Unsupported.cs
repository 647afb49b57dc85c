using System;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions
{
    partial class GetPropertyTemporaryActionWrapper<T, P, I>
    {
        public P Execute(I actionArgs)
        {
            throw new InvalidOperationException();
        }

        public P GetValueCore(I owner)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Interceptors added through this wrapper cannot be removed.
        /// </summary>
        public void RemoveInterceptor(ActionInterceptor<I, P> interceptor)
        {
        }
    }
}

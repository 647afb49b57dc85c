/*
 * Exposes a get-property action written for T as one for its base type I, taking the validator and
 * property name from the wrapped action.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Actions;
using SolmeTix.Validation;

namespace SolmeTix.Actions
{
    partial class GetPropertyTemporaryActionWrapper<T, P, I> : IGetPropertyAction<I, P> where T : I
    {
        private IGetPropertyAction<T, P> _action;

        public GetPropertyTemporaryActionWrapper(IGetPropertyAction<T, P> action)
        {
            _action = action;
        }

        public IActionValidator Validator
        {
            get { return _action.Validator; }
        }

        public string PropertyName
        {
            get { return _action.PropertyName; }
        }

        public IEnumerable<Attribute> PropertyAttributes
        {
            // Always empty; attributes of the wrapped property are not forwarded.
            get { yield break; }
        }

        public void AddInterceptor(ActionInterceptor<I, P> interceptor, int priority)
        {
            // Adapts the I-typed interceptor to the wrapped T-typed action; the interceptor must
            // pass inner an object that is a T, because inner casts it back to T.
            _action.AddInterceptor((T args, Func<T, P> inner) => interceptor(args, x => inner((T)x)), priority);
        }
    }
}

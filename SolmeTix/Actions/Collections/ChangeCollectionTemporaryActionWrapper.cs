using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SolmeTix.Actions.Collections
{
    abstract partial class ChangeCollectionTemporaryActionWrapper<T, P, I> : IChangeCollectionAction<I, P>
        where T : I
    {
        readonly IChangeCollectionAction<T, P> _action;

        public ChangeCollectionTemporaryActionWrapper(IChangeCollectionAction<T, P> action)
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

        /// <summary>
        /// Rebuilds the args as I-typed for the outer interceptor, and the args it passes on as
        /// T-typed for inner.
        /// </summary>
        public void AddInterceptor(ActionInterceptor<ChangeCollectionActionArgs<I, P>, bool> interceptor, int priority)
        {
            // The priority is passed through unchanged, so the adapted interceptor is ordered
            // among the action's other interceptors as if it were registered directly.
            _action.AddInterceptor(
                (args, inner) => interceptor(
                    new ChangeCollectionActionArgs<I, P>(args.Collection, args.Index, args.Item),
                    x => inner(new ChangeCollectionActionArgs<T, P>(x.Collection, x.Index, x.Item))
                    ),
                priority
            );
        }

        public void RemoveInterceptor(ActionInterceptor<ChangeCollectionActionArgs<I, P>, bool> interceptor)
        {
        }

        public IEnumerable<Attribute> PropertyAttributes
        {
            get { yield break; }
        }
    }
}

/*
 * Adapts the general interceptor to method-call actions. Subclasses implement a one-argument
 * Intercept and call Invoke to continue to the inner action. The sealed two-argument Intercept
 * stores the inner delegate and instance in thread-static fields for the duration of the call. It
 * restores the previous values in finally, so nested interceptions on one thread each see their
 * own pair.
 */
using System;

using System.ComponentModel;

namespace SolmeTix.Actions.CustomActions
{
    public abstract class MethodCallInterceptor<TYPE, RESULT> : Interceptor<IMethodCallAction<TYPE, RESULT>, TYPE, RESULT>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        sealed override protected bool CanIntercept(IMethodCallAction<TYPE, RESULT> action)
        {
            return CanIntercept(action.Name);
        }

        protected abstract RESULT Intercept(TYPE instance);

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so every subclass with the
        /// same TYPE and RESULT shares this pair on a given thread.
        /// </summary>
        [ThreadStatic]
        static Func<TYPE, RESULT> _currentInnerAction;
        [ThreadStatic]
        static TYPE _currentArgs;

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override RESULT Intercept(TYPE instance, Func<TYPE, RESULT> action)
        {
            var savedAction = _currentInnerAction;
            var savedArgs = _currentArgs;
            _currentInnerAction = action;
            _currentArgs = instance;
            try
            {
                return Intercept(instance);
            }
            finally
            {
                _currentInnerAction = savedAction;
                _currentArgs = savedArgs;
            }
        }

        protected virtual bool CanIntercept(string actionName)
        {
            return true;
        }

        /// <summary>
        /// Valid only while Intercept(instance) is running on the same thread. At top level the
        /// restored delegate is null, and invoking it throws.
        /// </summary>
        protected RESULT Invoke()
        {
            return _currentInnerAction(_currentArgs);
        }
    }
}

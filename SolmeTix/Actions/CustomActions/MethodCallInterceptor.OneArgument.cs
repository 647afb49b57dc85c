/*
 * Lets subclasses intercept a method-call action with one argument by overriding a plain
 * Intercept(instance, arg). The sealed base override stores the inner action and the packed
 * arguments in thread-static fields while that call runs. The parameterless Invoke overloads then
 * reach the next step without these being passed around.
 */
using System;
using System.ComponentModel;
using SolmeTix.Utils;


namespace SolmeTix.Actions.CustomActions
{
    public abstract class MethodCallInterceptor<TYPE, ARG, RESULT>
        : Interceptor<IMethodCallAction<TYPE, ARG, RESULT>, Pair<TYPE, ARG>, RESULT> 
    {
        /// <summary>
        /// Thread-static, so calls on other threads keep their own inner action and arguments;
        /// subclasses closed over the same type arguments share these slots.
        /// </summary>
        [ThreadStatic]
        static Func<Pair<TYPE, ARG>, RESULT> _currentInnerAction;
        [ThreadStatic]
        static Pair<TYPE, ARG> _currentArgs;

        protected abstract RESULT Intercept(TYPE instance, ARG arg);

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool CanIntercept(IMethodCallAction<TYPE, ARG, RESULT> action)
        {
            return CanIntercept(action.Name);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override RESULT Intercept(Pair<TYPE, ARG> args, Func<Pair<TYPE, ARG>, RESULT> action)
        {
            // Saving and restoring the previous values lets interceptions nest on one thread: when
            // an inner one returns, the outer one's Invoke again targets its own action and
            // arguments.
            var prevInnerAction = _currentInnerAction;
            var prevArgs = _currentArgs;
            _currentInnerAction = action;
            _currentArgs = args;

            try
            {
                return Intercept(args.Item1, args.Item2);
            }
            finally
            {
                _currentInnerAction = prevInnerAction;
                _currentArgs = prevArgs;
            }
            
        }
        protected virtual bool CanIntercept(string actionName)
        {
            return true;
        }

        /// <summary>
        /// Meaningful only while Intercept runs on this thread; with no interception active on it,
        /// the stored delegate is null.
        /// </summary>
        protected RESULT Invoke()
        {
            return _currentInnerAction(_currentArgs);
        }

        /// <summary>
        /// Keeps the original instance and replaces only the argument, e.g. to pass a modified
        /// value on.
        /// </summary>
        protected RESULT Invoke(ARG arg)
        {
            return _currentInnerAction(new Pair<TYPE, ARG>(_currentArgs.Item1, arg));
        }

    }
}

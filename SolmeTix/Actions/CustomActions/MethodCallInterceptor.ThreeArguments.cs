/*
 * Adapts the generic Interceptor to method calls taking an instance and three arguments. The
 * sealed Intercept unpacks the Quad into the abstract typed Intercept, and action filtering is
 * reduced to the action's name. The inner action and its arguments are kept in thread-static
 * fields for the duration of the call, so subclasses can reach them through the Invoke helpers.
 * The previous values are restored in finally, so nested interceptions on one thread each see
 * their own call.
 */
namespace SolmeTix.Actions.CustomActions {
    using System.ComponentModel;
    using SolmeTix.Actions;
    using SolmeTix.Actions.CustomActions;
    using SolmeTix.Utils;
using System;

    public abstract class MethodCallInterceptor<TYPE, ARG1, ARG2, ARG3, RESULT> :
        Interceptor<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>, Quad<TYPE, ARG1, ARG2, ARG3>, RESULT> {

        [ThreadStatic]
        private static Func<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT> _currentInnerAction;

        [ThreadStatic]
        private static Quad<TYPE, ARG1, ARG2, ARG3> _currentArgs;


        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override bool CanIntercept(IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT> action) {
            return this.CanIntercept(action.Name);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override RESULT Intercept(
            Quad<TYPE, ARG1, ARG2, ARG3> args,
            Func<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT> action) {
            
            var prevInnerAction = _currentInnerAction;
            var prevArgs = _currentArgs;

            _currentInnerAction = action;
            _currentArgs = args;
            try {
                return this.Intercept(args.Item1, args.Item2, args.Item3, args.Item4);
            }
            finally {
                _currentInnerAction = prevInnerAction;
                _currentArgs = prevArgs;
            }
        }

        protected virtual bool CanIntercept(string actionName) {
            return true;
        }

        protected abstract RESULT Intercept(TYPE instance, ARG1 arg1, ARG2 arg2, ARG3 arg3);

        protected RESULT Invoke() {
            return _currentInnerAction.Invoke(_currentArgs);
        }

        /// <summary>
        /// Keeps the original instance (Item1) and replaces only the three arguments.
        /// </summary>
        protected RESULT Invoke(ARG1 arg1, ARG2 arg2, ARG3 arg3) {
            return _currentInnerAction.Invoke(new Quad<TYPE, ARG1, ARG2, ARG3>(_currentArgs.Item1, arg1, arg2, arg3));
        }
    }
}

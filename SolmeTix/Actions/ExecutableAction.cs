/*
 * Runs an action's core logic through a chain of prioritized interceptors. Adding or removing an
 * interceptor rebuilds, under a write lock, one composed delegate, which Execute then calls
 * without taking any lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    public abstract class ExecutableAction<ARGS, RESULT> : ValidatableAction, IExecutableAction<ARGS, RESULT>
    {
        readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        Func<ARGS, RESULT> _execute;
        /// <summary>
        /// Maps each interceptor to its priority; adding the same interceptor again only replaces
        /// its priority.
        /// </summary>
        Dictionary<ActionInterceptor<ARGS, RESULT>, int> _interceptors;

        public ExecutableAction()
        {
            _interceptors = new Dictionary<ActionInterceptor<ARGS, RESULT>, int>();
            // Until an interceptor is added, Execute calls ExecuteCore directly.
            _execute = ExecuteCore;
        }

        protected abstract RESULT ExecuteCore(ARGS actionArgs);

        public RESULT Execute(ARGS actionArgs)
        {
            return _execute(actionArgs);
        }

        public void AddInterceptor(ActionInterceptor<ARGS, RESULT> interceptor, int priority)
        {
            Guard.Null(() => interceptor);
            _lock.EnterWriteLock();
            try
            {
                _interceptors[interceptor] = priority;
                RebuildExecutionFunc();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void RemoveInterceptor(ActionInterceptor<ARGS, RESULT> interceptor)
        {
            Guard.Null(() => interceptor);
            _lock.EnterWriteLock();
            try
            {
                _interceptors.Remove(interceptor);
                RebuildExecutionFunc();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        void RebuildExecutionFunc()
        {
            var actionToDo = new Func<ARGS, RESULT>(ExecuteCore);

            var sorted = _interceptors.ToArray();
            // Sorted by ascending priority, and each pass wraps the previous delegate, so the
            // highest priority ends outermost and runs first. With priorities 1 and 5, for
            // example, the priority-5 interceptor receives the call and its inner delegate is the
            // priority-1 interceptor around ExecuteCore.
            Array.Sort(sorted, (pairX, pairY) => pairX.Value.CompareTo(pairY.Value));

            foreach (var pair in sorted)
            {
                var interceptor = pair.Key;
                actionToDo = Mix(actionToDo, interceptor);
            }
            _execute = actionToDo;
        }

        static Func<ARGS, RESULT> Mix(Func<ARGS, RESULT> innerAction, ActionInterceptor<ARGS, RESULT> interceptor)
        {
            return (actionArgs) =>
            {
                // The interceptor decides whether, and with which args, to call innerAction.
                return interceptor(actionArgs, innerAction);
            };
        }
    }
}

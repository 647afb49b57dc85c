/*
 * Caches actions by requested action type and key, and builds a missing one on first request from
 * the registered IActionProvider instances. GetAction holds an upgradeable read lock for the
 * lookup and, on a miss, for CreateAction too. AddAction then enters write locks from inside it,
 * which the recursion-supporting lock allows. Newly created actions are passed to the builder for
 * tuning before they are cached, unless their class carries SkipTuningAttribute.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SolmeTix.Utils;
using SolmeTix.Actions;
using SolmeTix.Modularity;

namespace SolmeTix.Actions
{
    public class DefaultActionManager : IActionManager
    {
        /// <summary>
        /// The outer key is the requested action type and the inner key is the action key, with
        /// null keys stored as the empty string.
        /// </summary>
        private IDictionary<Type, IDictionary<string, IAction>> _actions = new Dictionary<Type, IDictionary<string, IAction>>();
        private ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private IBuilder _builder;
        private static volatile int counter;
        private int _id;

        public DefaultActionManager(IBuilder builder)
        {
            Guard.Null(() => builder);

            _builder = builder;
            // Gives each manager a sequence number used only by ToString; the first manager gets
            // 0.
            _id = counter++;
        }

        public IAction GetAction(Type actionType, string key)
        {
            Guard.Null(() => actionType);
            Guard.If(actionType.ContainsGenericParameters, () => actionType);
            Guard.If(!typeof(IAction).IsAssignableFrom(actionType), () => actionType);

            _lock.EnterUpgradeableReadLock();

            try
            {
                var actionsByKey = _actions.FindOrDefault(actionType);
                IAction action = null;

                if (actionsByKey != null)
                {
                    action = actionsByKey.FindOrDefault(key ?? string.Empty);
                }

                if (action != null)
                {
                    return action;
                }

                // Nothing is cached when no provider supplies an action, so a null result is
                // looked up again on every later request.
                return CreateAction(actionType, key);
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        private void AddAction(Type actionType, IAction action, string key)
        {
            if (key == null)
            {
                key = string.Empty;
            }

            _lock.EnterWriteLock();

            try
            {
                var actionsByKey = _actions.FindOrAdd(actionType, () => new Dictionary<string, IAction>());

                if (action == null || action.GetType().GetCustomAttributes<SkipTuningAttribute>(true).Length > 0)
                {
                    actionsByKey[key] = action;
                    return;
                }
            }
            finally
            {
                _lock.ExitWriteLock();
            }

            // Tuning runs between the two write-locked sections, so the write lock is not held
            // while the builder works; this manager is passed along for tuners that need it.
            _builder.ProcessAll(action.GetType(), action, new []{ this });

            _lock.EnterWriteLock();

            try
            {
                var actionsByKey = _actions.FindOrAdd(actionType, () => new Dictionary<string, IAction>());

                actionsByKey[key] = action;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private IAction CreateAction(Type actionType, string key)
        {
            var providers = Type<IActionProvider>.GetAllInstances();
            IAction action = null;

            // Providers are tried in enumeration order and the first non-null GetAction result
            // wins; GetExtraAction is consulted only when every provider returned null.
            foreach (var provider in providers)
            {
                action = provider.GetAction(actionType, key);

                if (action != null)
                {
                    break;
                }
            }

            if (action == null)
            {
                foreach (var provider in providers)
                {
                    action = provider.GetExtraAction(actionType, key);

                    if (action != null)
                    {
                        break;
                    }
                }
            }

            if (action == null)
            {
                return null;
            }

            AddAction(actionType, action, key);

            return action;
        }

        public override string ToString()
        {
            return "Action manager {0}".FormatWith(_id);
        }
    }
}

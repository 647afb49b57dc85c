/*
 * Exposes a void method taking an instance and two arguments as a named action. The constructor
 * registers a provider for it in the composition container. The first Invoke looks the action up
 * by name and caches it, and the cache is dropped whenever the action manager raises
 * ProviderChanged.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;


namespace SolmeTix.Aspects
{
    public class ActionMethod<TYPE, ARG1, ARG2>
    {
        private string _actionName;
        private Func<IMethodCallAction<TYPE, ARG1, ARG2, bool>> _getMethodCallAction;

        public ActionMethod(Action<TYPE, ARG1, ARG2> method, string actionName)
        {
            Guard.Null(() => method);

            // A null actionName falls back to the method's own name.
            _actionName = actionName ?? method.Method.Name;
            ResetAction();
            ActionManager.ProviderChanged += ResetAction;

            var container = ServiceLocator.Current.GetInstance<CompositionContainer>();
            var batch = new CompositionBatch();
            // The registered action type needs a result, so the method is wrapped in a delegate
            // that returns true after each call.
            batch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, ARG1, ARG2, bool>(
                (x, arg1, arg2) =>
                {
                    method(x, arg1, arg2);
                    return true;
                },
                method.Method,
                _actionName));
            container.Compose(batch);
        }

        private void ResetAction()
        {
            _getMethodCallAction = GetDefaultAction;
        }

        /// <summary>
        /// Swaps the lookup delegate for one that returns the found action, so later Invokes skip
        /// the name lookup until ResetAction runs again.
        /// </summary>
        private IMethodCallAction<TYPE, ARG1, ARG2, bool> GetDefaultAction()
        {
            var action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, bool>>(_actionName);
            _getMethodCallAction = () => action;
            return action;
        }

        public void Invoke(TYPE instance, ARG1 arg1, ARG2 arg2)
        {
            var action = _getMethodCallAction();
            action.Execute(new Triple<TYPE, ARG1, ARG2>(instance, arg1, arg2));
        }
    }
}

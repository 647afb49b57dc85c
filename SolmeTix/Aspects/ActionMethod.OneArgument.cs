/*
 * Wraps a two-parameter action as a named action. The constructor registers it with the MEF
 * composition container as an action provider. Invoke looks the action up by name and executes it,
 * passing the instance and the argument as a Pair. The lookup result is cached after the first
 * call, and the cache is dropped whenever ActionManager raises ProviderChanged.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;

namespace SolmeTix.Aspects {
    public class ActionMethod<TYPE, ARG> {
        private string _actionName;

        private Func<IMethodCallAction<TYPE, ARG, bool>> getMethodCallAction;

        public ActionMethod(Action<TYPE, ARG> method, string actionName) {
            Guard.Null(() => method);

            _actionName = actionName ?? method.Method.Name;
            ResetAction();
            ActionManager.ProviderChanged += ResetAction;

            var container = ServiceLocator.Current.GetInstance<CompositionContainer>();
            var batch = new CompositionBatch();

            // The action is wrapped as a Func returning true so it fits the bool-returning
            // method-call provider.
            batch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, ARG, bool>((x, arg1) => {
                method(x, arg1);
                return true;
            }, method.Method, _actionName));
            container.Compose(batch);
        }

        private void ResetAction() {
            getMethodCallAction = GetDefaultAction;
        }

        private IMethodCallAction<TYPE, ARG, bool> GetDefaultAction() {
            var action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG, bool>>(_actionName);
            // Replacing the delegate makes later calls skip the lookup until ResetAction restores
            // it.
            getMethodCallAction = () => action;
            return action;
        }

        public void Invoke(TYPE instance, ARG arg) {
            var action = getMethodCallAction();
            action.Execute(new Pair<TYPE, ARG>(instance, arg));
        }
    }
}

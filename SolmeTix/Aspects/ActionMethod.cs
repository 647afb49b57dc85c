/*
 * Registers a method taking an instance and three arguments as a named method-call action, and
 * invokes it through the action manager. The constructor wraps the method so that it returns true,
 * fitting a bool-result action, and exports that wrapper to the service locator's container as a
 * MethodCallActionProvider. It also subscribes to ProviderChanged. The action is looked up on the
 * first Invoke and then cached by swapping the delegate. A provider change resets the delegate, so
 * the next Invoke looks the action up again.
 */
namespace SolmeTix.Aspects {
    using System;
    using SolmeTix.Actions;
    using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;
using System.ComponentModel.Composition.Hosting;

    public class ActionMethod<TYPE, ARG1, ARG2, ARG3> {
        private String _actionName;
        private Func<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool>> getMethodCallAction;

        public ActionMethod(Action<TYPE, ARG1, ARG2, ARG3> method, String actionName) {
            Guard.Null(() => method);
            // Without an explicit name, the method's own name is used.
            this._actionName = actionName ?? method.Method.Name;
            this.ResetAction();
            ActionManager.ProviderChanged += this.ResetAction;

            var container = ServiceLocator.Current.GetInstance<CompositionContainer>();
            var batch = new CompositionBatch();
            batch.AddExport<IActionProvider>(
                new MethodCallActionProvider<TYPE, ARG1, ARG2, ARG3, bool>(
                    (x, arg1, arg2, arg3) => {
                        method(x, arg1, arg2, arg3);
                        return true;
                    },
                    method.Method,
                    this._actionName
                    )
                );
            container.Compose(batch);
        }

        void ResetAction() {
            this.getMethodCallAction = this.GetDefaultAction;
        }

        IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool> GetDefaultAction() {
            var action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool>>(this._actionName);
            getMethodCallAction = () => action;
            return action;
        }

        public void Invoke(TYPE instance, ARG1 arg1, ARG2 arg2, ARG3 arg3) {
            var action = getMethodCallAction();
            action.Execute(new Quad<TYPE, ARG1, ARG2, ARG3>(instance, arg1, arg2, arg3));
        }
    }
}

/*
 * Wraps a delegate as a named method-call action. The constructor exports a
 * MethodCallActionProvider for the delegate into the MEF composition container from the service
 * locator. Invoke looks up the matching action from ActionManager.Current on first use and caches
 * it. A ProviderChanged event clears that cache, so the next call looks it up again.
 */
using System;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;

namespace SolmeTix.Aspects
{
    public class FuncMethod<TYPE, RESULT>
    {
        private readonly string _actionName;
        private Func<IMethodCallAction<TYPE, RESULT>> getMethodCallAction;

        public FuncMethod(Func<TYPE, RESULT> method, string actionName)
        {
            Guard.Null(() => method);

            // With a null name, the delegate's own method name becomes the action name used for
            // both export and lookup.
            _actionName = actionName ?? method.Method.Name;

            ResetAction();
            // ResetAction runs before subscribing, so the getter is set even if no provider change
            // ever fires.
            ActionManager.ProviderChanged += ResetAction;

            var container = ServiceLocator.Current.GetInstance<System.ComponentModel.Composition.Hosting.CompositionContainer>();

            var batch = new System.ComponentModel.Composition.Hosting.CompositionBatch();
            batch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, RESULT>(method, method.Method, _actionName));
            container.Compose(batch);
        }

        private void ResetAction()
        {
            getMethodCallAction = GetDefaultAction;
        }

        private IMethodCallAction<TYPE, RESULT> GetDefaultAction()
        {
            var action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, RESULT>>(_actionName);

            // Later calls reuse the captured action without asking the manager again, until
            // ResetAction puts the lookup back.
            getMethodCallAction = () => action;

            return action;
        }

        public RESULT Invoke(TYPE instance)
        {
            var methodCallAction = getMethodCallAction();
            return methodCallAction.Execute(instance);
        }
    }
}

/*
 * Wraps a two-argument delegate so that calls go through a named method call action. The
 * constructor exports a provider for the delegate into the composition container, named after the
 * method unless a name is given. Invoke resolves the action lazily: the first call asks the
 * current action manager and swaps in a resolver that returns that result, and every
 * ProviderChanged event restores the resolving step.
 */
using System;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;

namespace SolmeTix.Aspects
{
    public class FuncMethod<TYPE, ARG1, ARG2, RESULT>
    {
        private string _actionName;
        private Func<IMethodCallAction<TYPE, ARG1, ARG2, RESULT>> getMethodCallAction;

        public FuncMethod(Func<TYPE, ARG1, ARG2, RESULT> method, string actionName)
        {
            Guard.Null(() => method);

            _actionName = actionName ?? method.Method.Name;

            ResetAction();

            ActionManager.ProviderChanged += ResetAction;

            var container = ServiceLocator.Current.GetInstance<System.ComponentModel.Composition.Hosting.CompositionContainer>();
            var batch = new System.ComponentModel.Composition.Hosting.CompositionBatch();

            batch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, ARG1, ARG2, RESULT>(method, method.Method, _actionName));

            container.Compose(batch);
        }

        private void ResetAction()
        {
            getMethodCallAction = GetDefaultAction;
        }

        private IMethodCallAction<TYPE, ARG1, ARG2, RESULT> GetDefaultAction()
        {
            var action = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, RESULT>>(_actionName);
            getMethodCallAction = () => action;

            return action;
        }

        public RESULT Invoke(TYPE instance, ARG1 arg1, ARG2 arg2)
        {
            var action = getMethodCallAction();

            // Arguments are packed into a Triple, the shape the three-part method call action
            // expects.
            return action.Execute(new Triple<TYPE, ARG1, ARG2>(instance, arg1, arg2));
        }
    }
}

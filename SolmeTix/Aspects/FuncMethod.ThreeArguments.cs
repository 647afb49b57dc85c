/*
 * Exposes a three-argument function as a named method call action. The constructor registers a
 * MethodCallActionProvider for the function in the composition container. Invoke runs whatever
 * action ActionManager.Current returns under that name. The first lookup is cached by swapping the
 * getMethodCallAction delegate. The ActionManager.ProviderChanged event swaps it back, so a
 * provider change forces a fresh lookup.
 */
using System;

using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Utils;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

 
namespace SolmeTix.Aspects
{
    public class FuncMethod<TYPE, ARG1, ARG2, ARG3, RESULT>
    {
        private string _actionName;
        private Func<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>> getMethodCallAction;
        
        public FuncMethod(Func<TYPE, ARG1, ARG2, ARG3, RESULT> method, string actionName)
        {
            Guard.Null(() => method);

            // When actionName is null, the method's own name is used, for example "Compute" for a
            // method named Compute.
            _actionName = actionName ?? method.Method.Name;

            ResetAction();
            // This subscription to a static event keeps the instance reachable for as long as the
            // handler stays attached.
            ActionManager.ProviderChanged += ResetAction;
            var container = ServiceLocator.Current.GetInstance<CompositionContainer>();

            var batch = new CompositionBatch();
            batch.AddExport<IActionProvider>(new MethodCallActionProvider<TYPE, ARG1, ARG2, ARG3, RESULT>(method, method.Method, _actionName));
            container.Compose(batch);
            
        }

        void ResetAction()
        {
            // Points the delegate back at GetDefaultAction, so the next Invoke queries
            // ActionManager.Current again.
            getMethodCallAction = GetDefaultAction;
        }

        IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT> GetDefaultAction()
        {
            var result = ActionManager.Current.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>>(_actionName);

            // Replaces the delegate with a closure over the result, so later Invoke calls reuse it
            // without asking ActionManager.
            getMethodCallAction = () => result;

            return result;
        }

        public RESULT Invoke(TYPE instance, ARG1 arg1, ARG2 arg2, ARG3 arg3)
        {
            var action = getMethodCallAction();

            return action.Execute(new Quad<TYPE, ARG1, ARG2, ARG3>(instance, arg1, arg2, arg3));
        }
    }
}

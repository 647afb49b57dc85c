/*
 * Wraps a one-parameter delegate as a named method-call action and runs it through the current
 * action manager. The constructor registers a MethodCallActionProvider for the delegate in the
 * composition container obtained from the service locator. Invoke resolves the action lazily on
 * first use and caches it until the action manager's provider changes.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using SolmeTix.Utils;
using SolmeTix.Actions;
using SolmeTix.Actions.CustomActions;

namespace SolmeTix.Aspects
{
	public class ActionMethod<TYPE>
	{
		public ActionMethod(Action<TYPE> method, string actionName)
		{
			Guard.Null(() => method);
			// Without an explicit name, the name of the delegate's method is used.
			_actionName = actionName ?? method.Method.Name;
			ResetAction();
			Actions.ActionManager.ProviderChanged += new Action(ResetAction);

			var container = ServiceLocator.Current.GetInstance<CompositionContainer>();
			var batch = new CompositionBatch();
			// Action<TYPE> has no result, so it is wrapped to return true and fit
			// IMethodCallAction<TYPE, bool>.
			batch.AddExport<Actions.IActionProvider>(new Actions.CustomActions.MethodCallActionProvider<TYPE, bool>((x) =>
					{
						method(x);
						return true;
					}, method.Method, _actionName));
			container.Compose(batch);
		}

		Func<IMethodCallAction<TYPE, bool>> getMethodCallAction;

		void ResetAction()
		{
			// Pointing back at GetDefaultAction drops the cached action, so the next Invoke asks
			// the current manager again.
			getMethodCallAction = GetDefaultAction;
		}

		IMethodCallAction<TYPE, bool> GetDefaultAction()
		{
			var action = Actions.ActionManager.Current.GetAction<IMethodCallAction<TYPE, bool>>(_actionName);
			// After the first lookup, the delegate is replaced by a closure that returns the same
			// instance.
			getMethodCallAction = () => action;
			return action;
		}

		public void Invoke(TYPE instance)
		{
			var action = getMethodCallAction();
			action.Execute(instance);
		}

		string _actionName = null;
	}
}

/*
 * Attaches an interceptor to calls of a parameterless method on a type that supports object
 * actions. On each call it looks up a per-instance interceptor registered for that method. If none
 * is found, the call goes straight to the inner action. Void methods use CallAction interceptors
 * and value-returning methods use CallFunc interceptors.
 */
using SolmeTix.Actions.CustomActions;
using System;
using System.Linq;
using System.Reflection;

namespace SolmeTix.Actions
{
	class ObjectInterceptorMethodCallActionTuner<TYPE, RESULT>
		:ActionTuner<IMethodCallAction<TYPE, RESULT>>
	{
		protected override void Tune(IMethodCallAction<TYPE, RESULT> action, IActionManager actionManager)
		{
			// Tuning is skipped when no resolver is registered or the resolver rejects the type,
			// so such actions stay unintercepted.
			var supportResolver = Type<ISupportObjectActionsResolver>.GetInstance();
			if (supportResolver == null || !supportResolver.IsSupportObjectActions(typeof(TYPE)))
				return;

			string methodName = action.Name;
			if (methodName == "GetHashCode")
				return; //do nothing

			// Takes the first public parameterless method with the action's name. First throws if
			// there is none.
			var method = typeof(TYPE).GetMethods()
				.Where(x => x.Name == methodName && x.GetParameters().Length == 0)
				.First();
			if (method.ReturnType == typeof(void)) // action allows to log, validate, cancel
			{				
				// InterceptObjectActionPriority is given to this interceptor among the action's interceptors.
				// Per-instance interceptors are looked up on every call, so adding one later takes
				// effect without re-tuning.
				action.AddInterceptor((instance, inner) =>
					{
						RESULT result = default(RESULT);
						var interceptor = ObjectActionsInterceptors.GetInterceptor(instance, ObjectActionType.CallAction, methodName);
					
						if (interceptor == null)
						{
							return inner(instance);
						}
						else
						{
							// The Action delegate stores the inner result in a captured variable
							// so the value can be returned after the interceptor finishes. If the
							// interceptor never calls the delegate, default(RESULT) is returned.
							Action callDelegate = () => result = inner(instance);
							interceptor.Invoke(instance, callDelegate);
							return result;
						}
					}, 
					Constants.InterceptorsPriority.InterceptObjectActionPriority);
			}
			else //get calculate
				action.AddInterceptor((instance, inner) =>{
						var interceptor = ObjectActionsInterceptors.GetInterceptor(instance, ObjectActionType.CallFunc, methodName);
						if (interceptor == null)
						{
							return inner(instance);
						}
						else
						{
							Func<RESULT> callDelegate = () => inner(instance);
							// The interceptor receives the inner call as a Func<RESULT>, and its
							// returned object is cast back to RESULT.
							return (RESULT)interceptor.Invoke(instance, callDelegate);
						}
					},
					Constants.InterceptorsPriority.InterceptObjectActionPriority);
		}
	}
}

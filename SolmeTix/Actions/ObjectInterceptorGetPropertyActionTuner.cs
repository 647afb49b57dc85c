/*
 * Hooks per-object interception into property getters. When a resolver exists and reports that
 * TYPE supports object actions, each get-property action for TYPE gains an interceptor that looks
 * up an object-level interceptor at call time.
 */
#region Usings
using System;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;
#endregion

namespace SolmeTix.Actions
{
    internal class ObjectInterceptorGetPropertyActionTuner<TYPE, PROPERTY> : ActionTuner<IGetPropertyAction<TYPE, PROPERTY>>
    {
        protected override void Tune(IGetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            var resolver = Type<ISupportObjectActionsResolver>.GetInstance();
            if (resolver == null || !resolver.IsSupportObjectActions(typeof(TYPE)))
            {
                return;
            }

            var propertyName = action.PropertyName;

            // InterceptObjectActionPriority sets this interceptor's place among the others on the action. If no
            // object interceptor is found, the call goes straight to the inner getter.
            action.AddInterceptor(new ActionInterceptor<TYPE, PROPERTY>((instance, inner) =>
            {
                // The lookup runs on every read, so the result depends on the instance being read.
                // The deferred getter p lets the object interceptor decide whether and when the
                // real getter runs.
                var interceptor = ObjectActionsInterceptors.GetInterceptor(instance, ObjectActionType.GetProperty, propertyName);
                if (interceptor == null)
                {
                    return inner(instance);
                }

                Func<PROPERTY> p = () => inner(instance);
                return (PROPERTY)interceptor.Invoke(instance, p);
            }), Constants.InterceptorsPriority.InterceptObjectActionPriority);
        }
    }
}

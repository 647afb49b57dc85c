/*
 * Hooks property-set actions so that a per-owner handler registered for the property can run in
 * place of the plain set, with a callback to it.
 */
using System;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Properties;

namespace SolmeTix.Actions
{
    class ObjectInterceptorSetPropertyActionTuner<TYPE, PROPERTY> : ActionTuner<ISetPropertyAction<TYPE, PROPERTY>>
    {
        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            var resolver = Type<ISupportObjectActionsResolver>.GetInstance();
            // With no resolver, or a type it doesn't support, the action is left without this
            // interceptor.
            if ((resolver == null) || !resolver.IsSupportObjectActions(typeof(TYPE))) return;

            String propertyName = action.PropertyName;
            // InterceptObjectActionPriority places this hook among the property-set interceptors.
            action.AddInterceptor((args, inner) =>
            {
                // The lookup runs on every set, by owner and the captured property name, so each
                // owner can have its own handler or none.
                var interceptor = ObjectActionsInterceptors.GetInterceptor(args.Owner, ObjectActionType.SetProperty, propertyName);
                if (interceptor == null) return inner(args);

                // The callback keeps the owner but takes the value from the handler, which may
                // pass on a different value than the one given.
                Func<PROPERTY, Boolean> invokeInner = value => inner(new SetPropertyActionArgs<TYPE, PROPERTY>(args.Owner, value));
                return (bool)interceptor.Invoke(args.Value, invokeInner);
            }, Constants.InterceptorsPriority.InterceptObjectActionPriority);
        }
    }
}

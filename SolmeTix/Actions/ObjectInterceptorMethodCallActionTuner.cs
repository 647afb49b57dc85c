/*
 * For method-call actions on types that the registered ISupportObjectActionsResolver supports,
 * lets a per-object interceptor from ObjectActionsInterceptors take over the call. The interceptor
 * gets the argument and a continuation that runs the rest of the chain on the same target. It may
 * change the argument, call the continuation, or skip it.
 */
using System;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions;
using System.ComponentModel.Composition;

namespace SolmeTix.Actions
{
    internal class ObjectInterceptorMethodCallActionTuner<TYPE, ARG, RESULT> : ActionTuner<IMethodCallAction<TYPE, ARG, RESULT>>
    {
        protected override void Tune(IMethodCallAction<TYPE, ARG, RESULT> action, IActionManager actionManager)
        {
            var resolver = Type<ISupportObjectActionsResolver>.GetInstance();
            if (resolver == null || ! resolver.IsSupportObjectActions(typeof(TYPE)))
                return;
            
            string methodName = action.Name;
            // Equals calls are never routed to object interceptors.
            if (methodName == "Equals")
                return;

            // Picks the first public method with the action's name and exactly one parameter of
            // type ARG; First throws when there is none.
            MethodInfo method = typeof(TYPE)
                .GetMethods()
                .Where(x => x.Name == methodName)
                .Where(x =>
                {
                    var parameters = x.GetParameters();
                    return parameters.Length == 1
                        && parameters[0].ParameterType == typeof (ARG);
                })
                .First();
            
            // Void methods are routed as CallAction1 and value-returning methods as CallFunc1, so
            // interceptors are looked up per kind.
            if (method.ReturnType == typeof (void))
                action.AddInterceptor(
                    (args, inner) =>
                        {
                            // args.Item1 is the target object and args.Item2 the call argument.
                            IObjectInterceptor interceptor = ObjectActionsInterceptors.GetInterceptor(
                                args.Item1, ObjectActionType.CallAction1, methodName);
                            if (interceptor == null)
                                return inner(args);

                            // The continuation stores inner's result here; if the interceptor
                            // never calls it, default(RESULT) is returned.
                            RESULT result = default(RESULT);
                            Action<ARG> function = x => result = inner(new Pair<TYPE, ARG>(args.Item1, x));

                            interceptor.Invoke(args.Item2, function);

                            return result;
                        }, Constants.InterceptorsPriority.InterceptObjectActionPriority
                );
            else
                action.AddInterceptor((args, inner) =>
                    {
                        IObjectInterceptor interceptor = ObjectActionsInterceptors.GetInterceptor(
                            args.Item1, ObjectActionType.CallFunc1, methodName);
                        if (interceptor == null)
                            return inner(args);

                        Func<ARG, RESULT> function = x => inner(new Pair<TYPE, ARG>(args.Item1, x));

                        // The interceptor's return value becomes the call result and must be
                        // castable to RESULT.
                        return (RESULT)interceptor.Invoke(args.Item2, function);
                    }, Constants.InterceptorsPriority.InterceptObjectActionPriority
                );
        }
    }
}

/*
 * Lets callers wrap a method call on one instance with named, prioritized interceptors, and adds
 * typed action lookups to `IActionManager`. `ActionInterceptorRegistrator` stores one nested
 * `ActionInterceptor` per instance and method name in `ObjectActionsInterceptors`. `Wrap` creates
 * and registers it on first use, and `RemoveInterceptor` drops the registration once no
 * interceptors remain. When the call runs, `Invoke` hands the inner action to the delegate last
 * built by `Recreate`. The `GetAction` overloads cast the manager's untyped result to the
 * requested type, with an empty key when none is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    public sealed class ActionInterceptorRegistrator<TYPE> {
        TYPE _instance;
        string _methodName;

        public ActionInterceptorRegistrator(TYPE instance, string methodName) {
            _instance = instance;
            _methodName = methodName;
        }

        public void Wrap(Action<Action> interceptor, string name, int priority = 0) {
            var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction, _methodName) as ActionInterceptor;
            if (actionInterceptor == null) {
                actionInterceptor = new ActionInterceptor();
                ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.CallAction, _methodName, actionInterceptor);
            }
            actionInterceptor.AddInterceptor(interceptor, name, priority);
        }

        public void RemoveInterceptor(string name){
            var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction, _methodName) as ActionInterceptor;
            if (actionInterceptor == null)
                return;
            actionInterceptor.RemoveInterceptor(name);
            if(!actionInterceptor.GetOrderedInterceptors().Any())
                ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.CallAction, _methodName);
        }

        /// <summary>
        /// Returns an empty sequence when nothing is registered for this instance and method.
        /// </summary>
        public IEnumerable<string> GetOrderedInterceptors() {
            var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction, _methodName) as ActionInterceptor;
            if (actionInterceptor == null)
                return Enumerable.Empty<string>();
            return actionInterceptor.GetOrderedInterceptors();
        }

        class ActionInterceptor : BaseObjectInterceptor, IObjectInterceptor {
            Action<Action> _invoke;

            protected override void Recreate() {
                // The interceptor array is captured when `Recreate` runs, so the chain reflects
                // the set at that moment.
                var interceptors = OrderedInterceptors;
                // The chain is built around the call's own action every time it runs, so
                // overlapping calls keep their own action.
                _invoke = action => {
                    var execute = new Action(() => action());
                    // Each interceptor wraps the chain built so far, so the last in the ordered
                    // array is outermost and runs first. With [A, B], B gets a continuation
                    // calling A, and A gets the original action.
                    for (int i = 0; i < interceptors.Length; i++) {
                        var interceptor = (Action<Action>)interceptors[i].Interceptor;
                        execute = Mix(execute, interceptor);
                    }
                    execute();
                };
            }

            Action Mix(Action execute, Action<Action> interceptor) {
                return () => interceptor(execute);
            }

            object IObjectInterceptor.Invoke(Object args, object innerAction) {
                _invoke((Action)innerAction);
                // Wrapped calls are `Action`s with no result, so null is returned.
                return null;
            }
        }
    }

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ActionManagerExtrentionMethods {
		public static TypeActionsFacade<TYPE> ObjectActions<TYPE> (this IActionManager actionManager) {
			Guard.Null(() => actionManager);
			return new TypeActionsFacade<TYPE>(actionManager);
		}

		public static ACTION GetAction<ACTION>(this IActionManager actionManager)
			where ACTION: class, IAction {
			Guard.Null(() => actionManager);
			return GetAction<ACTION>(actionManager, string.Empty);
		}
		public static ACTION GetAction<ACTION>(this IActionManager actionManager, string key)
			where ACTION: class, IAction {

			Guard.Null(() => actionManager);
			return (ACTION)actionManager.GetAction(typeof(ACTION), key);
		}
	}
}

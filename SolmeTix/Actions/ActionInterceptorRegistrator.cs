/*
 * Keeps a chain of named, prioritized interceptors around one single-argument method of one object
 * instance. The chain is stored in ObjectActionsInterceptors under the instance,
 * ObjectActionType.CallAction1 and the method name. Wrap creates the nested ActionInterceptor on
 * first use and adds to it, and RemoveInterceptor deletes the registry entry once its last
 * interceptor is gone. ActionInterceptor folds its ordered list into one delegate in Recreate, and
 * Invoke runs that delegate around the real method it is handed.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SolmeTix.Actions
{
	public sealed class ActionInterceptorRegistrator<TYPE, ARG>
	{
		private TYPE _instance;
		private String _methodName;

		public ActionInterceptorRegistrator(TYPE instance, string methodName)
		{
			_instance = instance;
			_methodName = methodName;
		}

		public void Wrap(Action<ARG, Action<ARG>> interceptor, string name, int priority = 0)
		{
			// If the key holds an interceptor of another type, the as-cast yields null and a new
			// ActionInterceptor is stored under that key.
			var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction1, _methodName) as ActionInterceptor;
			if (actionInterceptor == null)
			{
				actionInterceptor = new ActionInterceptor();
				ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.CallAction1, _methodName, actionInterceptor);
			}
			actionInterceptor.AddInterceptor(interceptor, name, priority);
		}

		public void RemoveInterceptor(string name)
		{
			var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction1, _methodName) as ActionInterceptor;
			if (actionInterceptor == null)
				return;
			actionInterceptor.RemoveInterceptor(name);
			if (actionInterceptor.GetOrderedInterceptors().Any())
				return;
			ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.CallAction1, _methodName);
		}

		public IEnumerable<string> GetOrderedInterceptors()
		{
			var actionInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallAction1, _methodName) as ActionInterceptor;
			if (actionInterceptor == null)
				return Enumerable.Empty<string>();
			return actionInterceptor.GetOrderedInterceptors();
		}

		private class ActionInterceptor : BaseObjectInterceptor, IObjectInterceptor
		{
			private Action<ARG, Action<ARG>> _invoke;

			protected override void Recreate()
			{
				// This is a snapshot, so the chain reflects the interceptors as of the last
				// Recreate.
				var sortedInterceptors = OrderedInterceptors;

				_invoke = new Action<ARG, Action<ARG>>((arg, action) => {
					// The chain is built around the real method passed in on every invoke, so
					// overlapping calls keep their own.
					var execute = new Action<ARG>(x => action(x));

					// Each entry wraps the previous one, so the last runs first: for [A, B], B
					// gets A as its continuation and A gets the real method. An interceptor that
					// never calls its continuation skips everything inside it.
					for (int index = 0; index < sortedInterceptors.Length; index++)
					{
						var interceptor = (Action<ARG, Action<ARG>>)sortedInterceptors[index].Interceptor;

						execute = Mix(execute, interceptor);
					}

					execute(arg);
				});
			}

			/// <summary>
			/// This is a separate method so each closure keeps the execute value it was given. A
			/// lambda capturing the loop's reassigned variable would call itself.
			/// </summary>
			private Action<ARG> Mix(Action<ARG> execute, Action<ARG, Action<ARG>> interceptor)
			{
				return new Action<ARG>(x => interceptor(x, execute));
			}

			object IObjectInterceptor.Invoke(object arg, object innerAction)
			{
				_invoke((ARG)arg, (Action<ARG>)innerAction);
				return null;
			}
		}
	}
}

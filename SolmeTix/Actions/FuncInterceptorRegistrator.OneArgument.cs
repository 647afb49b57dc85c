/*
 * Manages named interceptors for a one-argument function, keyed by instance, method name and
 * CallFunc1 in ObjectActionsInterceptors. Wrap creates the shared FuncInterceptor on first use and
 * adds to it. RemoveInterceptor deletes the whole entry once the last named interceptor is gone.
 * The nested FuncInterceptor composes the ordered interceptors around the real function on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Actions
{
	public sealed class FuncInterceptorRegistrator<TYPE, ARG, RESULT>
	{
		private TYPE _instance;
		private string _methodName;

		public FuncInterceptorRegistrator(TYPE instance, string methodName)
		{
			_instance = instance;
			_methodName = methodName;
		}

		public void Wrap(Func<ARG, Func<ARG, RESULT>, RESULT> interceptor, string name, int priority = 0)
		{
			var funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc1, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
			{
				funcInterceptor = new FuncInterceptor();
				ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.CallFunc1, _methodName, funcInterceptor);
			}
			funcInterceptor.AddInterceptor(interceptor, name, priority);
		}

		public void RemoveInterceptor(string name)
		{
			var funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc1, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
				return;
			funcInterceptor.RemoveInterceptor(name);
			// The entry is kept while any named interceptor remains. Only an empty interceptor is
			// unregistered.
			if (funcInterceptor.GetOrderedInterceptors().Any())
				return;
			ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.CallFunc1, _methodName);
		}

		public IEnumerable<string> GetOrderedInterceptors()
		{
			var funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc1, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
				return Enumerable.Empty<string>();
			return funcInterceptor.GetOrderedInterceptors();
		}

		private class FuncInterceptor : BaseObjectInterceptor, IObjectInterceptor
		{
			protected override void Recreate()
			{
				// The array is captured once here, so the lambda uses this snapshot until Recreate
				// runs again.
				var interceptors = OrderedInterceptors;
                _invoke = (arg, action) =>
                {
                    // The chain is built around the real inner action on each call, because that
                    // action is only known per call; overlapping calls keep their own.
                    Func<ARG, RESULT> execute = x => action(x);
                    // Each pass wraps the previous delegate, so the last element of the array is
                    // outermost and runs first. For example, with [A, B], execute(arg) becomes
                    // B(arg, x => A(x, action)).
                    for (int i = 0; i < interceptors.Length; i++)
                    {
                        Func<ARG, Func<ARG, RESULT>, RESULT> interceptor = (Func<ARG, Func<ARG, RESULT>, RESULT>)interceptors[i].Interceptor;
                        execute = Mix(execute, interceptor);
                    }
                    return execute(arg);
                };
			}

			/// <summary>
			/// A separate method gives each lambda its own execute and interceptor values. Writing
			/// execute = x =&gt; interceptor(x, execute) inline would capture the reassigned loop
			/// variable and make the delegate call itself.
			/// </summary>
			private Func<ARG, RESULT> Mix(Func<ARG, RESULT> execute, Func<ARG, Func<ARG, RESULT>, RESULT> interceptor)
			{
				return x => interceptor(x, execute);
			}

			object IObjectInterceptor.Invoke(object arg, object innerAction)
			{
				// The arguments arrive untyped. A mismatched ARG or delegate type throws
				// InvalidCastException here.
				return _invoke((ARG)arg, (Func<ARG, RESULT>)innerAction);
			}

            private Func<ARG, Func<ARG, RESULT>, RESULT> _invoke;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Actions
{
	public sealed class FuncInterceptorRegistrator<TYPE, RESULT>
	{
		TYPE _instance;
		string _methodName;

		public FuncInterceptorRegistrator(TYPE instance, string methodName)
		{
			_instance = instance;
			_methodName = methodName;
		}

		public void Wrap(Func<Func<RESULT>, RESULT> interceptor, string name, int priority = 0)
		{
			// All interceptors registered for one instance and method share a single
			// FuncInterceptor, created on first Wrap.
			FuncInterceptor funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
			{
				funcInterceptor = new FuncInterceptor();
				ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.CallFunc, _methodName, funcInterceptor);
			}
			funcInterceptor.AddInterceptor(interceptor, name, priority);
		}

		public void RemoveInterceptor(string name)
		{
			FuncInterceptor funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
				return;
			funcInterceptor.RemoveInterceptor(name);
			// The registration is dropped once the last interceptor is removed, so the call goes
			// straight to the inner method again.
			if (!funcInterceptor.GetOrderedInterceptors().Any())
				ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.CallFunc, _methodName);
		}

		public IEnumerable<string> GetOrderedInterceptors()
		{
			FuncInterceptor funcInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.CallFunc, _methodName) as FuncInterceptor;
			if (funcInterceptor == null)
				return Enumerable.Empty<string>();
			return funcInterceptor.GetOrderedInterceptors();
		}

		/// <summary>
		/// Specific implemntation of IObjectInterceptor
		/// </summary>
		private class FuncInterceptor : BaseObjectInterceptor, IObjectInterceptor
		{
			Func<Func<RESULT>, RESULT> _invoke;

			/// <summary>
			/// The interceptors are collected on every add or remove and chained on each call. Items are sorted by ascending priority
			/// and each one wraps the previous, so the last one sorted is outermost. With
			/// priorities 1 and 5, the one at 5 runs first and calls the one at 1, which calls the
			/// core.
			/// </summary>
			protected override void Recreate()
			{
				var items = OrderedInterceptors;
				var interceptors = new Func<Func<RESULT>, RESULT>[items.Length];
				for (int i = 0; i < items.Length; i++)
				{
					interceptors[i] = (Func<Func<RESULT>, RESULT>)items[i].Interceptor;
				}
				_invoke = (Func<RESULT> action) =>
					{
						// The chain is built around the given core for each call, so
						// overlapping calls on different threads keep their own core.
						Func<RESULT> execute = () => action();
						for (int i = 0; i < interceptors.Length; i++)
							execute = Mix(execute, interceptors[i]);
						return execute();
					};
			}

			/// <summary>
			/// Mix two functions
			/// </summary>
			/// <param name="execute"></param>
			/// <param name="interceptor"></param>
			/// <returns></returns>
			/// <remarks>
			/// F2(F1(INNER))
			/// Mix(F1, F2) - what we need:
			/// Func&lt;Func&lt;RESULT&gt;, RESULT&gt;(Func&lt;RESULT&gt; -> RESULT);
			/// interceptor = f(core) == f(outer) == f(F1) == F1(INNER)
			/// execute = f(F0) = F0(INNER) inner delegate
			/// result = f2(F1(INNER))
			/// </remarks>
			Func<RESULT> Mix(Func<RESULT> execute, Func<Func<RESULT>, RESULT> interceptor)
			{
				return () => interceptor(execute);
			}

			#region IObjectInterceptor Members

			object IObjectInterceptor.Invoke(object args, object innerAction)
			{
				return _invoke((Func<RESULT>)innerAction);
			}

			#endregion
		}
	}


}

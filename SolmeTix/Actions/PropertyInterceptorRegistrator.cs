/*
 * Keeps separate interceptor chains for reading and for writing one property of one object
 * instance. They are stored in ObjectActionsInterceptors under the instance, the property name and
 * ObjectActionType.GetProperty or SetProperty. The Wrap methods create the nested interceptor for
 * their kind on first use, and the Remove methods drop the registry entry once its last
 * interceptor is gone. Each nested interceptor folds its ordered list into one delegate in
 * Recreate, and Invoke runs that delegate around the real getter or setter it receives.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SolmeTix.Actions.Objects;

namespace SolmeTix.Actions
{
	public sealed class PropertyInterceptorRegistrator<TYPE, PROPERTY>
	{
		private TYPE _instance;
		private string _propertyName;

		public PropertyInterceptorRegistrator(TYPE instance, string propertyName)
		{
			_instance = instance;
			_propertyName = propertyName;
		}

		public void WrapGetter(Func<Func<PROPERTY>, PROPERTY> interceptor, string name, int priority = 0)
		{
			// If the key holds an interceptor of another type, the as-cast yields null and a new
			// GetInterceptor is stored under that key.
			var getInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.GetProperty, _propertyName) as GetInterceptor;
			if (getInterceptor == null)
			{
				getInterceptor = new GetInterceptor();
				ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.GetProperty, _propertyName, getInterceptor);
			}
			getInterceptor.AddInterceptor(interceptor, name, priority);
		}

		public void WrapSetter(Action<PROPERTY, Action<PROPERTY>> interceptor, string name, int priority = 0)
		{
			var setInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.SetProperty, _propertyName) as SetInterceptor;
			if (setInterceptor == null)
			{
				setInterceptor = new SetInterceptor();
				ObjectActionsInterceptors.SetInterceptor(_instance, ObjectActionType.SetProperty, _propertyName, setInterceptor);
			}
			setInterceptor.AddInterceptor(interceptor, name, priority);
		}

		public void RemoveGetInterceptor(string name)
		{
			var getInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.GetProperty, _propertyName) as GetInterceptor;
			if (getInterceptor == null)
				return;
			getInterceptor.RemoveInterceptor(name);
			if (getInterceptor.GetOrderedInterceptors().Any())
				return;
			ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.GetProperty, _propertyName);
		}

		public void RemoveSetInterceptor(string name)
		{
			var setInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.SetProperty, _propertyName) as SetInterceptor;
			if (setInterceptor == null)
				return;
			setInterceptor.RemoveInterceptor(name);
			if (setInterceptor.GetOrderedInterceptors().Any())
				return;
			ObjectActionsInterceptors.RemoveInterceptor(_instance, ObjectActionType.SetProperty, _propertyName);
		}

		public IEnumerable<string> GetOrderedGetInterceptors()
		{
			var getInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.GetProperty, _propertyName) as GetInterceptor;
			if (getInterceptor == null)
				return Enumerable.Empty<string>();
			return getInterceptor.GetOrderedInterceptors();
		}

		public IEnumerable<string> GetOrderedSetInterceptors()
		{
			var setInterceptor = ObjectActionsInterceptors.GetInterceptor(_instance, ObjectActionType.SetProperty, _propertyName) as SetInterceptor;
			if (setInterceptor == null)
				return Enumerable.Empty<string>();
			return setInterceptor.GetOrderedInterceptors();
		}

		private class GetInterceptor : BaseObjectInterceptor, IObjectInterceptor
		{
			private Func<Func<PROPERTY>, PROPERTY> _invoke;

			protected override void Recreate()
			{
				// This is a snapshot of the ordered list. Each entry wraps the previous one, so
				// the last runs outermost: for [A, B], B gets a getter that calls A, which gets
				// the real getter. A getter interceptor may return its own value without calling
				// the inner one.
				var sortedInterceptors = OrderedInterceptors;

				_invoke = new Func<Func<PROPERTY>, PROPERTY>((action) =>
				{
					// The chain is built around the real getter on each call, so concurrent or
					// reentrant calls keep their own getter.
					var execute = new Func<PROPERTY>(() => action());

					for (int index = 0; index < sortedInterceptors.Length; index++)
					{
						var interceptor = (Func<Func<PROPERTY>, PROPERTY>)sortedInterceptors[index].Interceptor;
						execute = Mix(execute, interceptor);
					}

					return execute();
				});
			}

			/// <summary>
			/// This is a separate method so each closure keeps the execute value it was given. A
			/// lambda capturing the loop's reassigned variable would call itself.
			/// </summary>
			private Func<PROPERTY> Mix(Func<PROPERTY> execute, Func<Func<PROPERTY>, PROPERTY> interceptor)
			{
				return new Func<PROPERTY>(() => interceptor(execute));
			}

			object IObjectInterceptor.Invoke(object args, object innerAction)
			{
				// The args parameter is unused for reads.
				return _invoke((Func<PROPERTY>)innerAction);
			}
		}

		private class SetInterceptor : BaseObjectInterceptor, IObjectInterceptor
		{
			/// <summary>
			/// Setter interceptors are registered as Action&lt;PROPERTY, Action&lt;PROPERTY&gt;&gt;
			/// but chained as Func&lt;PROPERTY, bool&gt;, with the real setter's result passed back
			/// out.
			/// </summary>
			private Func<PROPERTY, Func<PROPERTY, bool>, bool> _invoke;

			protected override void Recreate()
			{
				var sortedInterceptors = OrderedInterceptors;

				_invoke = new Func<PROPERTY, Func<PROPERTY, bool>, bool>((value, action) =>
				{
					var execute = new Func<PROPERTY, bool>((x) => action(x));

					for (int index = 0; index < sortedInterceptors.Length; index++)
					{
						var interceptor = (Action<PROPERTY, Action<PROPERTY>>)sortedInterceptors[index].Interceptor;
						execute = Mix(execute, interceptor);
					}

					return execute(value);
				});
			}

			private Func<PROPERTY, bool> Mix(Func<PROPERTY, bool> execute, Action<PROPERTY, Action<PROPERTY>> interceptor)
			{
				return new Func<PROPERTY, bool>((value) =>
				{
					// This starts as true, so an interceptor that never calls its continuation,
					// which blocks the write, still reports true. If it does call it, the inner
					// result is kept, and the last call wins when it calls more than once.
					bool executionResult = true;
					Action<PROPERTY> action = (x) => executionResult = execute(x);

					interceptor(value, action);

					return executionResult;
				});
			}

			object IObjectInterceptor.Invoke(object args, object innerAction)
			{
				// args holds the new value to write.
				return _invoke((PROPERTY)args, (Func<PROPERTY, bool>)innerAction);
			}
		}
	}
}

/*
 * Routes an action call to a wrapper picked by the runtime type of the instance it is made on.
 * Execute, ExecuteCore and Validator.Validate all find that instance type the same way: from the
 * args themselves, or from the first item when the args are a tuple. GetWrapper then maps the
 * instance type to an IActionWrapper, which the subclass's GetWrapperType builds for the class
 * that declares the named method. Wrappers are cached per instance type, and the first one is also
 * kept in two fields so it can be found without locking. Interceptors, and the validator's rules
 * and argument converter, throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions
{
	internal abstract class CustomActionForBaseClass<ARGS, RESULT> : ICustomAction<ARGS, RESULT>
	{
		/// <summary>
		/// Set once, by the first wrapper GetWrapper creates, so that later calls with the same
		/// instance type return that wrapper before taking the lock.
		/// </summary>
		private Type _singleWrapperType;
		private IActionWrapper _singleWrapper;

		/// <summary>
		/// Builds the delegate once for each T through the static field. For an ITuple it returns
		/// the runtime type of Items[0]; for anything else it returns the runtime type of args
		/// itself.
		/// </summary>
		private static class InstanceTypeExtractor<T>
		{
			private static Func<T, Type> CreateExtractor()
			{
				if (!typeof(ITuple).IsAssignableFrom(typeof(T)))
				{
					return args => args.GetType();
				}
				else
				{
					return args => ((ITuple)args).Items[0].GetType();
				}
			}

			public static readonly Func<T, Type> GetInstanceType = CreateExtractor();
		}

		protected abstract Type GetWrapperType(Type instanceType);

		private readonly string _name;
		private readonly IActionValidator _validator;

		/// <summary>
		/// The first generic argument of Pair, Triple or Quad is the instance, so only the later
		/// ones are the method's parameter types. For example, Triple&lt;Order, int, string&gt;
		/// gives { int, string }, and any other ARGS gives an empty list.
		/// </summary>
		private static Type[] GetParamTypes()
		{
			if (typeof(ARGS).Is(typeof(Pair<,>)))
			{
				var genericArgs = typeof(ARGS).GetGenericArguments(typeof(Pair<,>));
				return new[] { genericArgs[1] };
			}
			else if (typeof(ARGS).Is(typeof(Triple<,,>)))
			{
				var genericArgs = typeof(ARGS).GetGenericArguments(typeof(Triple<,,>));
				return new[] { genericArgs[1], genericArgs[2] };
			}
			else if (typeof(ARGS).Is(typeof(Quad<,,,>)))
			{
				var genericArgs = typeof(ARGS).GetGenericArguments(typeof(Quad<,,,>));
				return new[] { genericArgs[1], genericArgs[2], genericArgs[3] };
			}
			return Type.EmptyTypes;
		}

		private static readonly Type[] _paramTypes = GetParamTypes();

		public string Name
		{
			get { return _name; }
		}

		#region utils
		protected abstract class ActionWrapper : IActionWrapper
		{
			protected IAction _action;

			public ActionWrapper(IAction action)
			{
				_action = action;
			}

			public abstract RESULT ExecuteCore(ARGS args);
			public abstract RESULT Execute(ARGS args);
			public abstract IValidationResult Validate(object args, ExceptionAction exceptionAction);
		}
		#endregion

		public CustomActionForBaseClass(string name)
		{
			_name = name;
			_validator = new ActionValidator(this);
		}

		public RESULT ExecuteCore(ARGS args)
		{
			var type = InstanceTypeExtractor<ARGS>.GetInstanceType(args);
			return GetWrapper(type).ExecuteCore(args);
		}

		public RESULT Execute(ARGS args)
		{
			var type = InstanceTypeExtractor<ARGS>.GetInstanceType(args);
			return GetWrapper(type).Execute(args);
		}

		private readonly Dictionary<Type, IActionWrapper> _wrappers = new Dictionary<Type, IActionWrapper>();

		protected interface IActionWrapper
		{
			RESULT ExecuteCore(ARGS args);
			RESULT Execute(ARGS args);
			IValidationResult Validate(object args, ExceptionAction exceptionAction);
		}

		private class ActionValidator : IActionValidator
		{
			private CustomActionForBaseClass<ARGS, RESULT> _action;

			public ActionValidator(CustomActionForBaseClass<ARGS, RESULT> action)
			{
				_action = action;
			}

			/// <summary>
			/// Args must not be null, because the instance type is read from them. The wrapper for
			/// that type casts the args itself.
			/// </summary>
			IValidationResult IActionValidator.Validate<T>(T args, ExceptionAction actionOnException)
			{
				if (args == null) throw new NotSupportedException();
				var type = InstanceTypeExtractor<T>.GetInstanceType(args);
				return _action.GetWrapper(type).Validate(args, actionOnException);
			}

			IExtentableArgumentConverter IActionValidator.ArgumentConverter
			{
				get { throw new NotSupportedException(); }
			}

			void IActionValidator.AddRule(IRule validationRule)
			{
				throw new NotSupportedException();
			}

			IEnumerable<IRule> IActionValidator.Rules
			{
				get { throw new NotSupportedException(); }
			}
		}

		private IActionWrapper GetWrapper(Type ownerType)
		{
			if (_singleWrapperType == ownerType)
			{
				return _singleWrapper;
			}

			// A cache miss goes through the dictionary under its own lock; the factory below
			// builds the wrapper for a type that is not found there.
			lock (_wrappers)
				return _wrappers.FindOrAdd(
				ownerType,
				() =>
				{
					var targetType = ownerType;
					// A type marked with ProxyAttribute is searched through its base type, so that
					// the method is looked up on the proxied class.
					if (targetType.GetCustomAttribute<Proxy.ProxyAttribute>(false) != null)
					{
						targetType = ownerType.BaseType;
					}

					var method = targetType.GetMethod(_name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, _paramTypes, null);

					// The wrapper is built for the type that declares the method, not for the
					// instance type, and it is created with the action manager and the action name
					// as constructor arguments.
					var customWrapperType = GetWrapperType(method.DeclaringType);

					var wrapper = (IActionWrapper)Activator.CreateInstance(
						customWrapperType,
						Type<IActionManager>.GetInstance(),
						_name);

					// Only the first wrapper created fills the lock-free fast path used at the top
					// of GetWrapper.
					if (_singleWrapper == null)
					{
						_singleWrapper = wrapper;
						_singleWrapperType = ownerType;
					}

					return wrapper;
				});
		}

		public void AddInterceptor(ActionInterceptor<ARGS, RESULT> interceptor, int priority)
		{
			throw new NotSupportedException();
		}

		public void RemoveInterceptor(ActionInterceptor<ARGS, RESULT> interceptor)
		{
			throw new NotSupportedException();
		}

		public IActionValidator Validator
		{
			get { return _validator; }
		}
	}
}

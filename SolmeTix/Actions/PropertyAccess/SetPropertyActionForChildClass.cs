/*
 * Sets a property on a TYPE instance by delegating to the set-property action of the class that
 * declares that property. The constructor finds the property and builds one ActionWrapper closed
 * over its declaring type. Execution, value setting, the property name and validation then all go
 * through that single wrapper. Interceptors, and the validator's rule and converter members, throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Validation;
using SolmeTix.Utils;
namespace SolmeTix.Actions.PropertyAccess
{
	[SkipTuning]
	internal class SetPropertyActionForChildClass<TYPE, PROPERTY> : ISetPropertyAction<TYPE, PROPERTY>
	{
		private interface IActionWrapper
		{
			string PropertyName { get; }
			bool Execute(SetPropertyActionArgs<TYPE, PROPERTY> args);
			void SetValueCore(TYPE owner, PROPERTY value);
			IValidationResult Validate(ITuple args, ExceptionAction exceptionAction);
		}
		/// <summary>
		/// Closed over T, the declaring type of the property. It holds the action fetched from the
		/// action manager for T and the property name, and it casts each TYPE owner to T.
		/// </summary>
		private class ActionWrapper<T> : IActionWrapper
		{
			private ISetPropertyAction<T, PROPERTY> action;
			public ActionWrapper(IActionManager actionManager, string propertyName)
			{
				action = actionManager.GetAction<ISetPropertyAction<T, PROPERTY>>(propertyName);
			}
			#region IActionWrapper Members
			public bool Execute(SetPropertyActionArgs<TYPE, PROPERTY> args)
			{
				// The owner is cast through object because TYPE and T have no compile-time
				// relation. The cast succeeds because T declares a property found on TYPE or on
				// its base.
				return action.Execute(new SetPropertyActionArgs<T, PROPERTY>((T)(object)args.Owner, args.Value));
			}
			public void SetValueCore(TYPE owner, PROPERTY value)
			{
				action.SetValueCore((T)(object)owner, value);
			}
			public IValidationResult Validate(ITuple args, ExceptionAction exceptionAction)
			{
				// The tuple must hold the owner at index 0 and the new value at index 1. Both are
				// cast to the wrapped action's argument types.
				Pair<T, PROPERTY> localArgs = new Pair<T, PROPERTY>((T)args.Items[0], (PROPERTY)args.Items[1]);
				return action.Validator.Validate(localArgs, exceptionAction);
			}
			public string PropertyName
			{
				get { return action.PropertyName; }
			}
			#endregion
		}
		private class ActionValidator : IActionValidator
		{
			private SetPropertyActionForChildClass<TYPE, PROPERTY> _action;
			public ActionValidator(SetPropertyActionForChildClass<TYPE, PROPERTY> action)
			{
				_action = action;
			}
			#region IActionValidator Members
			public IValidationResult Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
			{
				// Only ITuple arguments can be validated; null and every other argument type throw
				// NotSupportedException.
				if (args == null)
					throw new NotSupportedException();
				if (args is ITuple)
					return _action._wrapper.Validate((ITuple)args, actionOnException);
				throw new NotSupportedException();
			}
			#endregion
			#region IActionValidator Members
			public IExtentableArgumentConverter ArgumentConverter
			{
				get { throw new NotSupportedException(); }
			}
			public void AddRule(IRule validationRule)
			{
				throw new NotSupportedException();
			}
			public IEnumerable<IRule> Rules
			{
				get { throw new NotSupportedException(); }
			}
			#endregion
		}
		private readonly IActionWrapper _wrapper;

		private IActionValidator validator;

		public SetPropertyActionForChildClass(string propertyName)
		{
			var type = typeof(TYPE);
			// For a type marked with ProxyAttribute, the lookup moves to its base type. The
			// property and its declaring type then come from the class the proxy was built on.
			if (type.GetCustomAttribute<Proxy.ProxyAttribute>(false) != null)
				type = type.BaseType;

			var property = type.GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance); 

			// ActionWrapper<> is nested in a generic class, so its open definition takes TYPE and
			// PROPERTY before its own T. That is why three type arguments are needed.
			var wrapperType = typeof(ActionWrapper<>).MakeGenericType((new[] { typeof(TYPE), typeof(PROPERTY), property.DeclaringType } ) );

			_wrapper = (IActionWrapper)Activator.CreateInstance(wrapperType, Type<IActionManager>.GetInstance(), propertyName);

			validator = new ActionValidator(this);
		}

		#region IAction<SetPropertyActionArgs<TYPE,PROPERTY>> Members

		IActionValidator IAction.Validator
		{
			get { return validator; }
		}

		#endregion

		#region ISetPropertyAction<TYPE,PROPERTY> Members

		void ISetPropertyAction<TYPE, PROPERTY>.SetValueCore(TYPE owner, PROPERTY value)
		{
			_wrapper.SetValueCore(owner, value);
		}

		#endregion

		#region IExcutableAction<SetPropertyActionArgs<TYPE,PROPERTY>,bool> Members

		bool IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.Execute(SetPropertyActionArgs<TYPE, PROPERTY> args)
		{
			return _wrapper.Execute(args);
		}

		void IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.AddInterceptor(ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> interceptor, int priority)
		{
			throw new NotSupportedException();
		}

		void IExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>.RemoveInterceptor(ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> interceptor)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IObjectPropertyAction Members

		string IObjectPropertyAction.PropertyName
		{
			get { return _wrapper.PropertyName; }
		}

		public IEnumerable<Attribute> PropertyAttributes
		{
			get { yield break; }
		}

		#endregion
	}
}

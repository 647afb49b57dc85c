using System;
using System.Collections.Generic;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions
{
	internal class SetPropertyTemporaryActionWrapper<T, P, I>: ISetPropertyAction<I, P>
		where T: I
	{
		ISetPropertyAction<T, P> _action = null;

		public SetPropertyTemporaryActionWrapper(ISetPropertyAction<T, P> action)
		{
			_action = action;
		}

		#region ISetPropertyAction<I,P> Members

		public void SetValueCore(I owner, P value)
		{
			throw new InvalidOperationException();
		}

		public bool Execute(SetPropertyActionArgs<I, P> actionArgs)
		{
			throw new InvalidOperationException();
		}

		public void AddInterceptor(ActionInterceptor<SetPropertyActionArgs<I, P>, bool> interceptor, int priority)
		{
			// The I-typed interceptor sees the arguments rebuilt as SetPropertyActionArgs<I, P>.
			// If its continuation gets back an unchanged value, the original T-typed arguments go
			// on. Otherwise new T-typed arguments are built from the original owner and the new
			// value, so the interceptor can replace the value but not the owner.
			_action.AddInterceptor(
				(args, inner) => interceptor(new SetPropertyActionArgs<I, P>(args.Owner, args.Value), (x) => Object.Equals(args.Value, x.Value) ? inner(args) : inner(new SetPropertyActionArgs<T, P>(args.Owner, x.Value))),
				priority);
		}

		public void RemoveInterceptor(ActionInterceptor<SetPropertyActionArgs<I, P>, bool> interceptor)
		{
		}

		#endregion

		#region IActionBase Members

		public IActionValidator Validator
		{
			get { return _action.Validator; }
		}

		#endregion

		#region IObjectPropertyAction Members

		public string PropertyName
		{
			get { return _action.PropertyName; }
		}

		public IEnumerable<Attribute> PropertyAttributes
		{
			// Attributes of the wrapped property are not exposed; the sequence is always empty.
			get { yield break; }
		}

		#endregion
	}
}

/*
 * Serves a three-argument method-call action declared against a base type TYPE by delegating to
 * the action registered for a concrete instance type. GetWrapperType closes the nested wrapper
 * over that instance type. The wrapper fetches the instance type's action from the action manager
 * by name. On each call it rebuilds the argument Quad with the first item cast down to the
 * instance type.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
	[SkipTuning]
	internal class MethodCallActionForBaseClass<TYPE, ARG1, ARG2, ARG3, RESULT> : CustomActionForBaseClass<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT>, IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>
	{
		public MethodCallActionForBaseClass(string name)
			: base(name)
		{
		}

		protected override Type GetWrapperType(Type instanceType)
		{
			// The nested class inherits the outer class's five type parameters, so MakeGenericType
			// needs all six types, with the instance type last.
			return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(TYPE), typeof(ARG1), typeof(ARG2), typeof(ARG3), typeof(RESULT), instanceType);
		}

		protected class MethodCallActionWrapper<T> : ActionWrapper
			where T: TYPE
		{
			IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT> Action { get { return (IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT>)_action; } }
			public MethodCallActionWrapper(IActionManager actionManager, string name)
				: base(actionManager.GetAction<IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT>>(name))
			{
			}

			public override RESULT ExecuteCore(Quad<TYPE, ARG1, ARG2, ARG3> args)
			{
				// The target is cast to T, so passing an instance that is not a T throws
				// InvalidCastException; the other three arguments pass through unchanged.
				return Action.ExecuteCore(new Quad<T, ARG1, ARG2, ARG3>((T)(object)args.Item1, args.Item2, args.Item3, args.Item4));
			}

			public override RESULT Execute(Quad<TYPE, ARG1, ARG2, ARG3> args)
			{
				return Action.Execute(new Quad<T, ARG1, ARG2, ARG3>((T)(object)args.Item1, args.Item2, args.Item3, args.Item4));
			}

			public override Validation.IValidationResult Validate(object args, Validation.ExceptionAction exceptionAction)
			{
				// Validation arguments arrive untyped. Anything that is not an ITuple is rejected.
				// The items are read by position 0 to 3 and cast to T and to the three argument
				// types.
				var tuple = args as ITuple;
				if (tuple == null)
				{
					throw new NotSupportedException();
				}
				return Action.Validator.Validate(new Quad<T, ARG1, ARG2, ARG3>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2], (ARG3)tuple.Items[3]), exceptionAction);
			}
		}
	}
}

using System;

using SolmeTix.Entities;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions {
	/// <summary>
	/// Carries SkipTuning.
	/// </summary>
	[SkipTuning]
	internal class MethodCallActionForChildClass<TYPE, ARG, RESULT> : CustomActionForChildClass<Pair<TYPE, ARG>, RESULT>, IMethodCallAction<TYPE, ARG, RESULT> {
		public MethodCallActionForChildClass (String name) : base (name) {}

		protected override Type GetWrapperType (Type instanceType) {
			// A closed generic wrapper is built at run time for the type declaring the method, so the
			// action for that type T can be looked up.
			return typeof(MethodCallActionForChildClass<,,>.MethodCallActionWrapper<>).MakeGenericType (typeof(TYPE), typeof(ARG), typeof(RESULT), instanceType);
		}

		#region Wrapper
		protected class MethodCallActionWrapper<T> : ActionWrapper {

			/// <summary>
			/// Casts the stored action to the variant for the declaring type, so pair arguments must be
			/// rebuilt as Pair&lt;T, ARG&gt;.
			/// </summary>
			private IMethodCallAction<T, ARG, RESULT> Action { get { return (IMethodCallAction<T, ARG, RESULT>)_action; } }

			public MethodCallActionWrapper (IActionManager actionManager, String name) : base (actionManager.GetAction<IMethodCallAction<T, ARG, RESULT>>(name)) { }

			public override RESULT ExecuteCore (object args) {

				var tuple = (ITuple)args;
				// Reads the tuple items as an object array: item 0 becomes the instance cast to T,
				// item 1 becomes the argument. A wrong runtime type throws InvalidCastException.
				return Action.ExecuteCore (new Pair<T, ARG> ((T)tuple.Items[0], (ARG)tuple.Items[1]));
			}

			public override RESULT Execute (object args) {
				var tuple = (ITuple)args;
				return Action.Execute (new Pair<T, ARG> ((T)tuple.Items[0], (ARG)tuple.Items[1]));
			}

			public override IValidationResult Validate (object args, ExceptionAction exceptionAction) {
				var tuple = args as ITuple;
				// Unlike Execute, a non-tuple argument here throws NotSupportedException rather
				// than an invalid cast.
				if (tuple == null) {
					throw new NotSupportedException ();
				}
				return Action.Validator.Validate (new Pair<T, ARG> ((T)tuple.Items[0], (ARG)tuple.Items[1]), exceptionAction);
			}
		}
		#endregion
	}
}

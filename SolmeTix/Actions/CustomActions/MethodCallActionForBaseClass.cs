/*
 * Method-call action resolved per instance type. Each wrapper takes from the action manager the
 * IMethodCallAction of the same name for a concrete T, casts the INSTANCE argument down to T and
 * delegates to that action.
 */
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions
{
	[SkipTuning]
	internal class MethodCallActionForBaseClass<INSTANCE, RESULT> : CustomActionForBaseClass<INSTANCE, RESULT>, IMethodCallAction<INSTANCE, RESULT>
	{
		public MethodCallActionForBaseClass(string name) : base(name) { }

		protected override System.Type GetWrapperType(System.Type instanceType)
		{
			// MethodCallActionWrapper<T> is nested in a generic class, so its open type takes the
			// outer INSTANCE and RESULT before T, three type arguments in all.
			return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(INSTANCE), typeof(RESULT), instanceType);
		}

		protected class MethodCallActionWrapper<T> : ActionWrapper where T: INSTANCE
		{
			private IMethodCallAction<T, RESULT> Action
			{
				get { return (IMethodCallAction<T, RESULT>) _action; }
			}

			/// <summary>
			/// This signature matches the base class's Activator.CreateInstance call, which passes
			/// the action manager first and then the action name.
			/// </summary>
			public MethodCallActionWrapper(IActionManager actionManager, string name)
				: base(actionManager.GetAction<IMethodCallAction<T, RESULT>>(name)) { }

			public override RESULT ExecuteCore(INSTANCE instance)
			{
				return Action.ExecuteCore((T)instance);
			}

			public override RESULT Execute(INSTANCE instance)
			{
				return Action.Execute((T)instance);
			}

			public override IValidationResult Validate(object instance, ExceptionAction exceptionAction)
			{
				return Action.Validator.Validate((T)instance, exceptionAction);
			}
		}

	}
}

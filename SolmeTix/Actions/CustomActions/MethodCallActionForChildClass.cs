using SolmeTix.Actions;
using SolmeTix.Utils;
using System;

namespace SolmeTix.Actions.CustomActions
{
    [SkipTuning]
    class MethodCallActionForChildClass<TYPE, ARG1, ARG2, ARG3, RESULT>
        : CustomActionForChildClass<Quad<TYPE, ARG1, ARG2, ARG3>, RESULT>, IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>
    {
        public MethodCallActionForChildClass(string name) : base(name) { }

        protected override Type GetWrapperType(Type instanceType)
        {
            // The wrapper is closed over the outer type arguments plus the type declaring the method,
            // so the action registered for that type is found by name.
            return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(TYPE), typeof(ARG1), typeof(ARG2), typeof(ARG3), typeof(RESULT), instanceType);
        }

        /// <summary>
        /// Adapts an action declared for the declaring type T to the signature of this TYPE-level
        /// action by recasting each argument.
        /// </summary>
        protected class MethodCallActionWrapper<T> : ActionWrapper
        {
            private IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT> Action
            {
                get { return (IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT>)_action; }
            }

            public MethodCallActionWrapper(IActionManager actionManager, string name)
                : base(actionManager.GetAction<IMethodCallAction<T, ARG1, ARG2, ARG3, RESULT>>(name))
            {
            }

            public override RESULT ExecuteCore(object args)
            {
                // The arguments arrive untyped; the first four tuple items are taken as instance,
                // ARG1, ARG2 and ARG3, and a wrong count or type throws on index or cast.
                var tuple = (ITuple)args;
                return Action.ExecuteCore(new Quad<T, ARG1, ARG2, ARG3>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2], (ARG3)tuple.Items[3]));
            }

            public override RESULT Execute(object args)
            {
                var tuple = (ITuple)args;
                return Action.Execute(new Quad<T, ARG1, ARG2, ARG3>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2], (ARG3)tuple.Items[3]));
            }

            /// <summary>
            /// Anything that is not an ITuple is rejected, because the four arguments cannot be
            /// recovered from it.
            /// </summary>
            public override Validation.IValidationResult Validate(object args, Validation.ExceptionAction exceptionAction)
            {
                var tuple = args as ITuple;
                if (tuple == null)
                    throw new NotSupportedException();
                return Action.Validator.Validate(new Quad<T, ARG1, ARG2, ARG3>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2], (ARG3)tuple.Items[3]), exceptionAction);
            }
        }
    }
}

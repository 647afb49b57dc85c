/*
 * Two-argument counterpart for child classes: a method call action over a Triple of instance and
 * two arguments, forwarded to the action registered under the same name for the concrete instance
 * type. Unlike the base-class variant, the wrapper's T has no constraint. Its Execute and
 * ExecuteCore receive an untyped object that must be an ITuple of three items, which they unpack
 * into a typed Triple.
 */
using System;
using SolmeTix.Utils;
using SolmeTix.Actions;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions
{
    [SkipTuning]
    internal class MethodCallActionForChildClass<TYPE, ARG1, ARG2, RESULT> :
            CustomActionForChildClass<Triple<TYPE, ARG1, ARG2>, RESULT>, 
            IMethodCallAction<TYPE, ARG1, ARG2, RESULT>
    {
        public MethodCallActionForChildClass(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The type arguments are the outer class's four, followed by the type declaring the method
        /// for the wrapper's own T.
        /// </summary>
        protected override Type GetWrapperType(Type instanceType)
        {
            return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(TYPE), typeof(ARG1), typeof(ARG2), typeof(RESULT), instanceType);
        }

        /// <summary>
        /// Adapts the untyped argument tuple to the typed triple action registered for the declaring
        /// type T under the same name.
        /// </summary>
        protected class MethodCallActionWrapper<T> : 
                ActionWrapper
        {
            private IMethodCallAction<T, ARG1, ARG2, RESULT> Action
            {
                get
                {
                    return (IMethodCallAction<T, ARG1, ARG2, RESULT>)_action;
                }
            }

            /// <summary>
            /// The base constructor receives the typed action for T looked up by name; the Action
            /// property casts it back to that interface on each call.
            /// </summary>
            public MethodCallActionWrapper(IActionManager actionManager, string name)
                : base(actionManager.GetAction<IMethodCallAction<T, ARG1, ARG2, RESULT>>(name))
            {
            }

            /// <summary>
            /// A direct cast is used here, so arguments that are not an ITuple throw
            /// InvalidCastException, while Validate throws NotSupportedException for the same
            /// input.
            /// </summary>
            public override RESULT ExecuteCore(object args)
            {
                var tuple = (ITuple)args;
                return Action.ExecuteCore(new Triple<T, ARG1, ARG2>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2]));
            }

            public override RESULT Execute(object args)
            {
                var tuple = (ITuple)args;
                return Action.Execute(new Triple<T, ARG1, ARG2>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2]));
            }

            public override IValidationResult Validate(object args, ExceptionAction exceptionAction)
            {
                var tuple = args as ITuple;

                if (tuple == null)
                {
                    throw new NotSupportedException();
                }

                return Action.Validator.Validate(new Triple<T, ARG1, ARG2>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2]), exceptionAction); ;
            }
        }
    }
}

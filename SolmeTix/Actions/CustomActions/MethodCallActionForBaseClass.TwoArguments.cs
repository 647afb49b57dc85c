/*
 * Runs a two-argument method call action declared on TYPE by handing it to the action registered
 * under the same name for a subtype T. GetWrapperType closes the nested wrapper over the instance
 * type. The wrapper casts the first argument to T, rebuilds the triple and forwards Execute,
 * ExecuteCore and validation to that action. ARG1, ARG2 and RESULT pass through unchanged.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.CustomActions
{
    [SkipTuning]
    class MethodCallActionForBaseClass<TYPE, ARG1, ARG2, RESULT>
        : CustomActionForBaseClass<Triple<TYPE, ARG1, ARG2>, RESULT>, IMethodCallAction<TYPE, ARG1, ARG2, RESULT>
    {
        public MethodCallActionForBaseClass(string name) : base(name) { }

        protected override Type GetWrapperType(Type instanceType)
        {
            // The nested wrapper inherits the outer class's four type parameters, so
            // MakeGenericType needs five arguments. If instanceType does not satisfy T : TYPE,
            // MakeGenericType throws ArgumentException.
            return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(TYPE), typeof(ARG1), typeof(ARG2), typeof(RESULT), instanceType);
        }

        protected class MethodCallActionWrapper<T> : ActionWrapper where T : TYPE
        {
            private IMethodCallAction<T, ARG1, ARG2, RESULT> Action
            {
                get { return (IMethodCallAction<T, ARG1, ARG2, RESULT>)_action; }
            }


            public MethodCallActionWrapper(IActionManager actionManager, string name)
                : base(actionManager.GetAction<IMethodCallAction<T, ARG1, ARG2, RESULT>>(name))
            {
            }

            public override RESULT ExecuteCore(Triple<TYPE, ARG1, ARG2> args)
            {
                // If Item1 is not a T, the cast throws InvalidCastException.
                return Action.ExecuteCore(new Triple<T, ARG1, ARG2>((T)args.Item1, args.Item2, args.Item3));
            }

            public override RESULT Execute(Triple<TYPE, ARG1, ARG2> args)
            {
                return Action.Execute(new Triple<T, ARG1, ARG2>((T)args.Item1, args.Item2, args.Item3));
            }

            public override Validation.IValidationResult Validate(object args, Validation.ExceptionAction exceptionAction)
            {
                var tuple = args as ITuple;
                if (tuple == null)
                    throw new NotSupportedException();
                // Any ITuple with at least three items is accepted, and other objects throw
                // NotSupportedException. Items of the wrong types fail the casts.
                return Action.Validator.Validate(new Triple<T, ARG1, ARG2>((T)tuple.Items[0], (ARG1)tuple.Items[1], (ARG2)tuple.Items[2]), exceptionAction);
            }
        }
    }
}

/*
 * Lets a one-argument method call action declared for a base type TYPE hand its work to the action
 * registered under the same name for a concrete subtype. GetWrapperType closes the nested wrapper
 * over the outer three type arguments plus the instance type, which must satisfy T : TYPE or
 * MakeGenericType throws ArgumentException. The wrapper fetches the typed action for that subtype
 * from the manager and rebuilds each pair with the instance cast to the subtype.
 */
using System;
using SolmeTix.Utils;
using SolmeTix.Actions;
using SolmeTix.Validation;

namespace SolmeTix.Actions.CustomActions
{
    /// <summary>
    /// With this attribute, DefaultActionManager caches the action without passing it to the
    /// builder for tuning.
    /// </summary>
    [SkipTuning]
    internal class MethodCallActionForBaseClass<TYPE, ARG, RESULT> :
            CustomActionForBaseClass<Pair<TYPE, ARG>, RESULT>,
            IMethodCallAction<TYPE, ARG, RESULT>
    {
        public MethodCallActionForBaseClass(string name)
            : base(name)
        {
        }

        protected override Type GetWrapperType(Type instanceType)
        {
            return typeof(MethodCallActionWrapper<>).MakeGenericType(typeof(TYPE), typeof(ARG), typeof(RESULT), instanceType);
        }

        protected class MethodCallActionWrapper<T> :
                ActionWrapper where T : TYPE
        {
            private IMethodCallAction<T, ARG, RESULT> Action
            {
                get
                {
                    return (IMethodCallAction<T, ARG, RESULT>)_action;
                }
            }

            public MethodCallActionWrapper(IActionManager actionManager, string name)
                : base(actionManager.GetAction<IMethodCallAction<T, ARG, RESULT>>(name))
            {
            }

            public override RESULT ExecuteCore(Pair<TYPE, ARG> args)
            {
                return Action.ExecuteCore(new Pair<T, ARG>((T)(object)args.Item1, args.Item2));
            }

            public override RESULT Execute(Pair<TYPE, ARG> args)
            {
                return Action.Execute(new Pair<T, ARG>((T)(object)args.Item1, args.Item2));
            }

            public override IValidationResult Validate(object args, ExceptionAction exceptionAction)
            {
                var tuple = args as ITuple;

                if(tuple == null)
                {
                    throw new NotSupportedException();
                }

                // Validation accepts any ITuple and reads its first two items; anything else
                // throws NotSupportedException, and items of the wrong type throw
                // InvalidCastException.
                return Action.Validator.Validate(new Pair<T, ARG>((T)tuple.Items[0], (ARG)tuple.Items[1]), exceptionAction); ;
            }
        }
    }
}

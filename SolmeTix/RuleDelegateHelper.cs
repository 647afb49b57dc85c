/*
 * Turns reflected methods returning Boolean or IValidationResult into validation delegates.
 * Boolean methods are wrapped so true gives ValidationResult.Valid and false gives the supplied
 * error; IValidationResult methods are bound directly. Delegates are created without a target,
 * with binding failures thrown. CreateRuleDelegate picks the zero-argument form for EmptyArgs and
 * otherwise requires a single parameter of exactly type ARG. Two adapter classes map rules between
 * a base and a derived argument type.
 */
using System;
using System.Linq;
using System.Reflection;
using SolmeTix.Events;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix
{
    public static class RuleDelegateHelper
    {
        /// <summary>
        /// Checks that the return type is Boolean or IValidationResult and that the parameter types
        /// equal paramTypes exactly, position by position; a method taking object does not match a
        /// string argument.
        /// </summary>
        private static void ValidateMethod(MethodInfo method, params Type[] paramTypes)
        {
            Guard.Null(() => method);
            Guard.If((method.ReturnType != typeof(Boolean)) && (method.ReturnType != typeof(IValidationResult)), () => method);

            var parameters = method.GetParameters();
            Guard.If(paramTypes.Length != parameters.Length, () => method);

            for (int i = 0; i < paramTypes.Length; i++)
            {
                Guard.If(paramTypes[i] != parameters[i].ParameterType, () => method);
            }
        }

        private static Func<IValidationResult> CreateDelegate(MethodInfo method, IValidationResult error)
        {
            // No paramTypes are given, so only methods with no parameters pass.
            ValidateMethod(method);

            if (method.ReturnType == typeof(Boolean))
            {
                // The error is required only for Boolean methods, where it is the false result;
                // IValidationResult methods produce their own.
                Guard.Null(() => error);
                var isValid = (Func<Boolean>)Delegate.CreateDelegate(typeof(Func<Boolean>), method, true);
                // Example: if the method returns false, every call returns the same error
                // instance.
                return () => isValid() ? ValidationResult.Valid : error;
            }

            return (Func<IValidationResult>)Delegate.CreateDelegate(typeof(Func<IValidationResult>), method, true);
        }

        private static Func<ARG, IValidationResult> CreateDelegate<ARG>(MethodInfo method, IValidationResult error)
        {
            ValidateMethod(method, typeof(ARG));

            if (method.ReturnType == typeof(Boolean))
            {
                Guard.Null(() => error);
                var isValid = (Func<ARG, Boolean>)Delegate.CreateDelegate(typeof(Func<ARG, Boolean>), method, true);
                return arg => isValid(arg) ? ValidationResult.Valid : error;
            }

            return (Func<ARG, IValidationResult>)Delegate.CreateDelegate(typeof(Func<ARG, IValidationResult>), method, true);
        }

        private static Func<ARG1, ARG2, IValidationResult> CreateDelegate<ARG1, ARG2>(MethodInfo method, IValidationResult error)
        {
            ValidateMethod(method, typeof(ARG1), typeof(ARG2));

            if (method.ReturnType == typeof(Boolean))
            {
                Guard.Null(() => error);
                var isValid = (Func<ARG1, ARG2, Boolean>)Delegate.CreateDelegate(typeof(Func<ARG1, ARG2, bool>), method, true);
                return (arg1, arg2) => isValid(arg1, arg2) ? ValidationResult.Valid : error;
            }

            return (Func<ARG1, ARG2, IValidationResult>)Delegate.CreateDelegate(typeof(Func<ARG1, ARG2, IValidationResult>), method, true);
        }

        private interface IDelegateCreator<T>
        {
            Func<T, IValidationResult> Create(MethodInfo method, IValidationResult result);
        }

        /// <summary>
        /// Adapts a rule over the base type T2 to arguments of the derived type T1 by upcasting
        /// each argument before validating.
        /// </summary>
        private class SubClassArgsDelegate<T1, T2> : IDelegateCreator<T1> where T1 : T2
        {
            public Func<T1, IValidationResult> Create(MethodInfo method, IValidationResult error)
            {
                var validate = CreateDelegate<T2>(method, error);
                return arg => validate((T2)arg);
            }
        }

        /// <summary>
        /// Adapts a rule over the derived type T2 to arguments of T1; an argument that is not a T2
        /// gives ValidationResult.Skip instead of reaching the rule.
        /// </summary>
        private class InheritedClassArgsDelegate<T1, T2> : IDelegateCreator<T1> where T1 : class where T2 : T1
        {
            public Func<T1, IValidationResult> Create(MethodInfo method, IValidationResult error)
            {
                var validate = CreateDelegate<T2>(method, error);

                // Decides what a null argument gets: passed on to the rule when T2 can hold null,
                // otherwise Skip.
                var acceptsNull = !typeof(T2).IsValueType || typeof(T2).Is(typeof(Nullable<>));
                if (acceptsNull)
                {
                    // A null argument fails the "is T2" test, so it is handled before that test to
                    // reach the rule.
                    return arg => arg == null ? validate((T2)(Object)arg) : ((arg is T2) ? validate((T2)(Object)arg) : ValidationResult.Skip);
                }
                else
                {
                    return arg => (arg != null) ? ((arg is T2) ? validate((T2)(Object)arg) : ValidationResult.Skip) : ValidationResult.Skip;
                }
            }
        }

        public static Func<ARG, IValidationResult> CreateRuleDelegate<ARG>(MethodInfo method, IValidationResult error)
        {
            // For EmptyArgs the rule takes no parameters and the argument is ignored.
            if (typeof(ARG) == typeof(EmptyArgs))
            {
                var validate = RuleDelegateHelper.CreateDelegate(method, error);
                return args => validate();
            }

            var parameters = method.GetParameters();
            // Apart from EmptyArgs, the method must take exactly one parameter.
            Guard.If(parameters.Length != 1, () => method);
            var paramType = parameters[0].ParameterType;

            // Only an exact match of the parameter type to ARG is bound here.
            if (paramType == typeof(ARG))
            {
                return RuleDelegateHelper.CreateDelegate<ARG>(method, error);
            }

            throw new NotImplementedException();
        }
    }
}

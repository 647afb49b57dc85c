/*
 * Builds rule sets from methods of a container type that carry a ValidationRuleAttribute for a
 * given rule set name. Parse with a type uses the type's static methods, and Parse with an object
 * uses that object's instance methods. Derived classes decide through Fit which signatures suit
 * the arguments type, and through CreateRuleDelegate how a method becomes a rule. Each chosen
 * method is wrapped in a DynamicRule with the error result built from its attribute, then
 * registered in a rule set created by the IRuleSetProvider from ServiceLocator.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolmeTix.Utils;
using System.Linq.Expressions;

namespace SolmeTix.Validation
{
    public abstract class ValidationContainerParserBase : IValidationContainerParser
    {
        /// <summary>
        /// Neither Instance nor Static is set here; GetTypeMethods adds exactly one, since
        /// GetMethods returns nothing without either.
        /// </summary>
        private static BindingFlags defaultBindingFlags = BindingFlags.NonPublic | BindingFlags.Public;

        protected abstract bool Fit(MethodInfo method, Type actionArgsType);
        protected abstract Func<ARGS, IValidationResult> CreateRuleDelegate<ARGS>(MethodInfo method, object instance, IValidationResult error);

        protected virtual MethodInfo[] GetTypeMethods(Type containerType, bool isInstanceScope)
        {
            var bindingFlags = defaultBindingFlags;

            if (isInstanceScope)
                bindingFlags |= BindingFlags.Instance;
            else
                bindingFlags |= BindingFlags.Static;

            return containerType.GetMethods(bindingFlags);
        }

        protected virtual IEnumerable<MethodInfo> GetValidMethods(Type containerType, Type actionArgsType, string ruleSetName, bool isInstanceScope)
        {
            var methods = GetTypeMethods(containerType, isInstanceScope);

            foreach (var method in methods)
            {
                object[] attributes = method.GetCustomAttributes(typeof(ValidationRuleAttribute), false);
                if (attributes.Length == 0)
                    continue;

                // A method may carry attributes for several rule sets; the first whose RuleSet
                // equals the name, compared as exact strings, is used.
                var attribute = (from x in attributes.Cast<ValidationRuleAttribute>()
                              where x.RuleSet == ruleSetName
                              select x).FirstOrDefault();

                if (attribute == null)
                    continue;

                // Open generic methods cannot be invoked without type arguments, so they are
                // skipped.
                if (method.IsGenericMethodDefinition)
                    continue;

                if ( ! Fit(method, actionArgsType))
                    continue;

                yield return method;
            }
        }

        private IRuleSet<ARGS> InternalParse<ARGS>(Type containerType, object instance, string ruleSetName)
        {
            // A non-null instance selects instance methods rather than static ones; the method
            // list is evaluated lazily as the loop below runs.
            var ruleMethods = GetValidMethods(containerType, typeof(ARGS), ruleSetName, instance != null);
            var ruleSet = ServiceLocator.Current.GetInstance<IRuleSetProvider>().CreateRuleSet<ARGS>();

            foreach (var method in ruleMethods)
            {
                var ruleDelegate = CreateRuleDelegate<ARGS>(method, instance, GetErrorResult(method, ruleSetName));
                ruleSet.RegisterRule(new DynamicRule<ARGS>(ruleDelegate));
            }

            return ruleSet;
        }

        private IValidationResult GetErrorResult(MethodInfo method, string ruleSetName)
        {
            object[] attributes = method.GetCustomAttributes(typeof(ValidationRuleAttribute), false);
            // This is the same selection as in GetValidMethods, so the attribute is always found
            // for methods that passed there.
            var attribute = (from x in attributes.Cast<ValidationRuleAttribute>()
                             where x.RuleSet == ruleSetName
                             select x).FirstOrDefault();

            return ValidationResult.Error(attribute.ErrorText, attribute.ErrorLevel, attribute.ExceptionType);
        }
        
        public IRuleSet<ARGS> Parse<ARGS>(Type containerType, string ruleSetName)
        {
            return InternalParse<ARGS>(containerType, null, ruleSetName);
        }

        public IRuleSet<ARGS> Parse<ARGS>(object instance, string ruleSetName)
        {
            return InternalParse<ARGS>(instance.GetType(), instance, ruleSetName);
        }

        protected bool Fit(MethodInfo method, Type returnType, params Type[] args)
        {
            return Fit(method, returnType, 0, args);
        }

        /// <summary>
        /// The return type must match exactly and the parameter count must equal the number of
        /// args. Parameters before protectedParamsStart are not checked; later ones must accept the
        /// given type. Example: with start 1 and args (Foo, Bar), a method taking (int, object) and
        /// returning the requested type passes, since object accepts Bar.
        /// </summary>
        protected bool Fit(MethodInfo method, Type returnType, int protectedParamsStart, params Type[] args)
        {
            if (method.ReturnType != returnType)
                return false;

            var parameters = method.GetParameters();
            if (parameters.Length != args.Length)
                return false;
            for (int i = protectedParamsStart; i < args.Length; i++)
                if (!parameters[i].ParameterType.IsAssignableFrom(args[i]))
                    return false;

            return true;
        }
    }
}

/*
 * Validates action arguments against rules grouped by the argument type each rule declares,
 * keeping one inner Validator per type and sharing one argument converter among them. AddRule
 * reads the type from the rule's IRule<> interface, filing rules without one under object, and
 * creates that type's validator on first use. Validate runs the validators in turn; each converts
 * the arguments to its own type or abstains. The combined result is then thrown, returned early or
 * returned whole, depending on the exception action. MEF exports it as non-shared, so each import
 * gets its own rule store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions
{
    [Export(typeof(IActionValidator))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DefaultActionValidator : IActionValidator
    {
        private readonly IDictionary<Type, IResetableValidator> validators;
        private readonly ExtentableArgumentConverterImpl argumentConverter;

        public DefaultActionValidator()
        {
            argumentConverter = new ExtentableArgumentConverterImpl();
            validators = new Dictionary<Type, IResetableValidator>();
        }

        #region validator

        public IValidationResult Validate<ARGS>(ARGS args, ExceptionAction actionOnException)
        {
            // With no rules registered the result is valid whatever exception action was asked
            // for.
            if (validators.Count == 0)
            {
                return ValidationResult.Valid;
            }

            // Default is replaced by the setting in Validator.Action before the switch below is
            // reached.
            if (actionOnException == ExceptionAction.Default)
                actionOnException = Validator.Action;

            // Skip returns valid without running any rule.
            if (actionOnException == ExceptionAction.Skip)
            {
                return ValidationResult.Valid;
            }

            IValidationResult result = ValidationResult.Valid;
            foreach (var validator in validators.Values)
            {
                // A null from a validator, meaning the arguments did not convert to its type,
                // counts as valid; results accumulate across validators.
                result = ValidationResult.Combine(result, validator.Validate(args) ?? ValidationResult.Valid);
                // Checked after each validator, so under Throw or Cancel the remaining validators
                // are not run once an exception-level error appears; for any other action the loop
                // goes on.
                if (result.IsException())
                {
                    switch (actionOnException)
                    {
						case ExceptionAction.Default:
						case ExceptionAction.Throw:
                            // Throws the exception of the first exception-level error in the
                            // combined result; NotSupportedException is the fallback when none
                            // yields one.
                            foreach (var item in result.Errors)
                            {
                                if (item.IsException())
                                    throw item.GetException();
                            }
                            throw new NotSupportedException();
						case ExceptionAction.Cancel:
                            // Returns the combined result holding the exception-level error
                            // instead of throwing.
                            return result;
                    }
                }
            }
            return result;
        }

        public IExtentableArgumentConverter ArgumentConverter
        {
            get
            {
                return argumentConverter;
            }
        }

        #endregion

        public void AddRule(IRule validationRule)
        {
            Guard.Null(() => validationRule);

            // An empty rule set is dropped without creating a validator for its type.
            if (validationRule is IRuleSet && ((IRuleSet)validationRule).Rules.Count() == 0)
                return;

            // A rule implementing IRule<Foo> is filed under Foo; a rule with no IRule<> is wrapped
            // and filed under object.
            Type argsType = validationRule.GetType().GetGenericArgument(typeof(IRule<>));
            if (argsType == null)
            {
                validationRule = new ObjectValidationRuleWrapper(validationRule);
                argsType = typeof(object);
            }

            // Creates Validator<argsType> once per argument type, passing the shared converter.
            var validator = validators.FindOrAdd(argsType, () =>
            {
                var type = typeof(Validator<>).MakeGenericType(argsType);
                return (IResetableValidator)Activator.CreateInstance(type, argumentConverter);
            });
            validator.AddRule(validationRule);
        }

        public IEnumerable<IRule> Rules
        {
            get
            {
                // Rules come out grouped by validator, in the dictionary's enumeration order.
                foreach (var validator in validators.Values)
                {
                    foreach(var rule in validator.Rules)
                    {
                        yield return rule;
                    }
                }
            }
        }

        #region Validator Types

        #region Validator

        private class Validator<T> : IResetableValidator
        {
            private ExtentableArgumentConverterImpl converter;

            private IDictionary<Type, IArgumentConverter> _validConverters = new Dictionary<Type, IArgumentConverter>();

            public Validator(ExtentableArgumentConverterImpl converter)
            {
                this.converter = converter;
                // Each validator starts from a new rule set obtained through the service locator's
                // IRuleSetProvider.
                Rules = ServiceLocator.Current.GetInstance<IRuleSetProvider>().CreateRuleSet<T>();
            }

            public IValidationResult Validate<ARGS>(ARGS args)
            {
                T tArgs;
                // When conversion fails null is returned, which the outer Validate treats as
                // valid.
                if (converter.TryConvert(args, out tArgs))
                {
                    return Rules.Validate(tArgs);
                }
                return null;
            }

            public void Reset()
            {
                _validConverters.Clear();
            }

            public void AddRule(IRule rule)
            {
                // The cast throws InvalidCastException if the rule is not an IRule<T>.
                Rules.RegisterRule((IRule<T>)rule);
            }

            public IRuleSet<T> Rules { get; private set; }

            IEnumerable<IRule> IResetableValidator.Rules { get { return Rules.Rules; } }
        }
        #endregion

        #region ObjectValidationRuleWrapper
        /// <summary>
        /// Adapts a rule without IRule&lt;&gt; to IRule&lt;object&gt;; validation, Name and Enabled
        /// pass straight through.
        /// </summary>
        private class ObjectValidationRuleWrapper : IRule<object>
        {
            private IRule rule;
            public ObjectValidationRuleWrapper(IRule rule)
            {
                this.rule = rule;
            }

            public IValidationResult Validate(object actionArgs)
            {
                return rule.Validate(actionArgs);
            }

            #region IRule Members

            public string Name
            {
                get { return rule.Name; }
            }

            public bool Enabled
            {
                get
                {
                    return rule.Enabled;
                }
                set
                {
                    rule.Enabled = value;
                }
            }

            #endregion
        }

        #endregion

        #region interface IResetableValidator

        private interface IResetableValidator
        {
            IValidationResult Validate<ARGS>(ARGS args);
            void AddRule(IRule rule);
            void Reset();

            IEnumerable<IRule> Rules { get; }
        }
        #endregion

        #endregion
    }
}

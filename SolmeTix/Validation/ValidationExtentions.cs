/*
 * Extension methods for validating objects and acting on validation results. Validate builds an
 * ObjectValidator for T that reads each public instance property's current value through its get
 * action. It checks that value against the rules of the matching set action and keeps only the
 * failures. IsException and Throw turn errors at ErrorLevel.Exception into thrown exceptions, and
 * ValidateAndThrow uses them after a failed check.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
    /// <summary>
    /// Hidden from editor completion lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ValidationExtentions
    {
        interface IObjectValidator
        {
            ObjectValidationResult Validate(object entity);
        }

        class ObjectValidator<TYPE> : IObjectValidator
        {
            interface IProperty
            {
                IValidationResult IsValid(object entity);
                string Name { get; }
            }

            class Property<E, P> : IProperty
            {
                PropertyInfo property;

                public Property(PropertyInfo property)
                {
                    this.property = property;
                }

                public IValidationResult IsValid(object entity)
                {
                    // E is the declaring type, so both actions are looked up by property name for
                    // the class that declares the property.
                    var action = ActionManager.Current.GetAction<IGetPropertyAction<E, P>>(property.Name);
                    P value = action.GetValueCore((E)entity);

                    var setAction = ActionManager.Current.GetAction<ISetPropertyAction<E, P>>(property.Name);
                    // Validating the set action with the pair of entity and current value checks
                    // whether the value now held would pass the setter rules, using
                    // ExceptionAction.Ignore.
                    return setAction.Validator.Validate(new Pair<E, P>((E)entity, value), ExceptionAction.Ignore);
                }

                public string Name
                {
                    get
                    {
                        return property.Name;
                    }
                }
            }

            List<IProperty> properties = new List<IProperty>();

            public ObjectValidator()
            {
                var entityProperties = typeof(TYPE).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var item in entityProperties)
                {
                    // Property<,> is nested in a generic class, so its open definition takes TYPE
                    // first, then E and P. For a string Name property declared on a base class, E
                    // is that base class and P is string.
                    var propertyValidatorType = typeof(Property<,>).MakeGenericType(typeof(TYPE), item.DeclaringType, item.PropertyType);
                    properties.Add((IProperty)System.Activator.CreateInstance(propertyValidatorType, item));
                }                
            }

            public ObjectValidationResult Validate(object entity)
            {
                List<PropertyValidationResult> propertyResults = new List<PropertyValidationResult>();

                foreach (var item in properties)
                {
                    IValidationResult validationResult = item.IsValid(entity);
                    // Valid properties add nothing, so an object with no failures gets an empty
                    // list.
                    if (!validationResult.IsValid)
                        propertyResults.Add(new PropertyValidationResult(item.Name, validationResult));
                }

                // The overall result passed in is always ValidationResult.Valid; failures show
                // only in the property list.
                return new ObjectValidationResult(propertyResults, ValidationResult.Valid);
            }
        }

        private static ObjectValidationResult _emptyValidationResult =
            new ObjectValidationResult(new List<PropertyValidationResult>(), ValidationResult.Valid);

        public static ObjectValidationResult Validate<T>(this T instance)
        {
            // A null instance is not inspected and gets the shared empty result.
            if (ReferenceEquals(instance, null))
                return _emptyValidationResult;

            // A new validator is built on every call, so the property reflection and generic
            // instantiation are repeated each time.
            return new ObjectValidator<T>().Validate(instance);
        }

        public static bool IsValid<T>(this IValidatable<T> validatableObject, T actionArgs)
        {
            return ValidationResult.IsValid(validatableObject.Validate(actionArgs));
        }

        public static void ValidateAndThrow<T>(this IValidatable<T> validatableObject, T actionArgs)
        {
            IValidationResult validationResult = validatableObject.Validate(actionArgs);

            // Throws only when the result is invalid and at least one error is exception-level;
            // other failures return without throwing.
            if (!ValidationResult.IsValid(validationResult) && validationResult.IsException())
                Throw(validationResult.Errors);
        }

        public static void RegisterRules<T>(this IRuleSet<T> ruleSet, IEnumerable<IRule<T>> rules)
        {
            // A null rule list registers nothing.
            if (rules == null)
                return;

            foreach (var rule in rules)
            {
                ruleSet.RegisterRule(rule);
            }
        }

        public static bool IsException(this IErrorInfo errorInfo)
        {
            if (errorInfo == null)
                return false;

            return errorInfo.ErrorLevel == ErrorLevel.Exception;
        }
        
        public static bool IsException(this IValidationResult result)
        {
            // A null or valid result never counts as an exception.
            if (result == null || result.IsValid)
                return false;

            foreach (var errorInfo in result.Errors)
            {
                if (errorInfo.IsException())
                    return true;
            }

            return false;
        }

        public static void Throw(this IEnumerable<IErrorInfo> errors)
        {
            if (errors == null)
                return;

            foreach (var error in errors)
            {
                // Only the first exception-level error is thrown, and if there is none the method
                // returns normally. An error with no exception object raises
                // InvalidOperationException instead.
                if (error.IsException())
                {
                    var exception = error.GetException();
                    if (exception != null)
                        throw exception;
                    else
                        throw new System.InvalidOperationException();
                }
            }
        }
    }
}

/*
 * Base for validation attributes on properties; several can be applied to one property, and
 * BuildError turns each one's settings into an error result. By default the error level is
 * Exception and the exception type is ArgumentException; the parameterless constructor leaves
 * ErrorText null.
 */
using System;

namespace SolmeTix.Validation
{
    [Serializable]
    [AttributeUsage(
        AttributeTargets.Property,
        AllowMultiple = true,
        Inherited = true)]
    public abstract class BaseValidationAttribute : Attribute
    {
        public BaseValidationAttribute() : this(null)
        {
        }

        public BaseValidationAttribute(string errorText)
        {
            ErrorText = errorText;

            ExceptionType = typeof (ArgumentException);

            ErrorLevel = ErrorLevel.Exception;
        }

        public string ErrorText { get; set; }

        public Type ExceptionType { get; set; }
        
        public ErrorLevel ErrorLevel { get; set; }

        public IValidationResult BuildError()
        {
            return ValidationResult.Error(ErrorText, ErrorLevel, ExceptionType);
        }
    }
}

/*
 * Ties a validation result to a property name and passes its validity and errors through. A null
 * inner result counts as valid with no errors.
 */
namespace SolmeTix.Validation
{
    using System.Collections.Generic;

    public class PropertyValidationResult:IValidationResult
    {
        public string PropertyName { get; private set; }

        public IValidationResult ValidationResult { get; private set; }

        public PropertyValidationResult(string propertyName, IValidationResult result)
        {
           this.PropertyName = propertyName;
           this.ValidationResult = result;
        }


        public bool IsValid
        {
            get { return this.ValidationResult == null || this.ValidationResult.IsValid; }
        }

        public IEnumerable<IErrorInfo> Errors
        {
            get 
            {
                // A new list is built on each read, so callers get a fresh collection every time.
                var result = new List<IErrorInfo>();
                if (this.ValidationResult != null)
                {
                    result.AddRange(this.ValidationResult.Errors);
                }
                return result;
            }
        }
    }
}

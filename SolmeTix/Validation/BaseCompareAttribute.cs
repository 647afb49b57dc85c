/*
 * Base for validation attributes that compare a property against a value given as text.
 */
namespace SolmeTix.Validation
{
    public abstract class BaseCompareAttribute : BaseValidationAttribute
    {
        public string Value { get; set; }

        public BaseCompareAttribute(string value)
        {
            Value = value;
        }
    }
}

/*
 * Base for custom validation rule attributes, starting with no error text.
 */
namespace SolmeTix.Validation
{
    public abstract class CustomRuleAttribute : BaseValidationAttribute
    {
        public CustomRuleAttribute() { }
    }
}

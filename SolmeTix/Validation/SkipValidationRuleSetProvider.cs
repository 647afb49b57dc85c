
/*
 * Creates a new SkipValidationRuleSet for whatever type is requested, on every call.
 */
namespace SolmeTix.Validation
{
    class SkipValidationRuleSetProvider : IRuleSetProvider
    {
        #region IRuleSetProvider Members

        public IRuleSet<T> CreateRuleSet<T>()
        {
            return new SkipValidationRuleSet<T>();
        }

        #endregion
    }
}

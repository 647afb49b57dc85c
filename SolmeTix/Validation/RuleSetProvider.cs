
namespace SolmeTix.Validation
{
    /// <summary>
    /// Gives every requested type T a RuleSet&lt;T&gt; that keeps its rules. The bootstrapper
    /// registers SkipValidationRuleSetProvider; an application that wants validation registers
    /// this one in its ConfigureServiceContainer.
    /// </summary>
    public class RuleSetProvider : IRuleSetProvider
    {
        #region IRuleSetProvider Members

        public IRuleSet<T> CreateRuleSet<T>()
        {
            return new RuleSet<T>();
        }

        #endregion
    }
}

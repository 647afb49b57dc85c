/*
 * Creates a typed rule set for T.
 */
namespace SolmeTix.Validation
{
    public interface IRuleSetProvider
    {
        IRuleSet<T> CreateRuleSet<T>();
    }
}

/*
 * Untyped rule set that is itself a rule and can register and list rules.
 */
using System.Collections.Generic;

namespace SolmeTix.Validation
{
    public interface IRuleSet : IRule, IValidatable
    {
        IRuleSet RegisterRule(IRule rule);
        IEnumerable<IRule> Rules { get; }
    }
}

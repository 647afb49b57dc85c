/*
 * Typed rule set that registers typed rules with chainable calls and hides the untyped Rules with
 * a typed list.
 */
using System.Collections.Generic;

namespace SolmeTix.Validation
{
    public interface IRuleSet<T> : IRule<T>, IRuleSet
    {
        IRuleSet<T> RegisterRule(IRule<T> rule);
        new IEnumerable<IRule<T>> Rules { get; }
    }
}

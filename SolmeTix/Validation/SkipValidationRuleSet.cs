/*
 * A rule set that is also a rule and accepts every input, through both the generic and non-generic
 * interfaces. RegisterRule returns this without storing the rule, so Rules is always empty.
 * Validate always returns ValidationResult.Valid. The rule has an empty name and reports itself
 * enabled.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using SolmeTix;
using SolmeTix.Proxy;

namespace SolmeTix.Validation
{
    internal class SkipValidationRuleSet<T> : IRuleSet<T>, IRule<T>
    {
        #region Implementation of IRuleSet<T>

        IRuleSet<T> IRuleSet<T>.RegisterRule(IRule<T> rule) { return this; }

        IValidationResult IValidatable<T>.Validate(T actionArgs)
        {
            return ValidationResult.Valid;
        }

        public IEnumerable<IRule<T>> Rules
        {
            // A new empty array is returned on each read.
            get { return new IRule<T>[0]; }
        }
        static List<IRule<T>> rules = new List<IRule<T>>();

        #endregion

        #region Implementation of IRuleSet

        IRuleSet IRuleSet.RegisterRule(IRule rule) { return this; }
        IValidationResult IValidatable.Validate(object actionArgs)
        {
            return ValidationResult.Valid;
        }
        IEnumerable<IRule> IRuleSet.Rules
        {
            get { return new IRule[0]; }
        }
        string IRule.Name
        {
            get { return string.Empty; }
        }
        bool IRule.Enabled
        {
            get { return true; }
            // The assigned value is discarded, so Enabled always reads true.
            set { }
        }

        #endregion
    }
}

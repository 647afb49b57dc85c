using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Validation
{
    /// <summary>
    /// Rule set that keeps its rules. Validate combines the results of the enabled rules; rules
    /// registered untyped get the arguments as object.
    /// </summary>
    public class RuleSet<T> : Rule<T>, IRuleSet<T>
    {
        private readonly List<IRule> _rules = new List<IRule>();

        public IRuleSet<T> RegisterRule(IRule<T> rule)
        {
            _rules.Add(rule);
            return this;
        }

        IRuleSet IRuleSet.RegisterRule(IRule rule)
        {
            _rules.Add(rule);
            return this;
        }

        public IEnumerable<IRule<T>> Rules
        {
            get { return _rules.OfType<IRule<T>>(); }
        }

        IEnumerable<IRule> IRuleSet.Rules
        {
            get { return _rules; }
        }

        protected override IValidationResult DoValidate(T actionArgs)
        {
            return ValidationResult.Combine(_rules.Where(x => x.Enabled)
                .Select(x => x is IRule<T> ? ((IRule<T>)x).Validate(actionArgs) : x.Validate(actionArgs))
                .ToArray());
        }
    }
}

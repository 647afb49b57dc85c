using System.Collections.Generic;
using System.Linq;
using SolmeTix.Validation;

namespace Tests.SolmeTix.Actions
{
    /// <summary>
    /// Stand-in for the working IRuleSetProvider of the commands/validation issue (branch
    /// commands: SolmeTix.Validation.RuleSetProvider), used by the action validation test only
    /// while that branch is apart. Delete this file at the merge and use RuleSetProvider.
    /// </summary>
    public class WorkingRuleSetProvider : IRuleSetProvider
    {
        public IRuleSet<T> CreateRuleSet<T>() { return new WorkingRuleSet<T>(); }
    }

    public class WorkingRuleSet<T> : Rule<T>, IRuleSet<T>
    {
        readonly List<IRule> _rules = new List<IRule>();
        public IRuleSet<T> RegisterRule(IRule<T> rule) { _rules.Add(rule); return this; }
        IRuleSet IRuleSet.RegisterRule(IRule rule) { _rules.Add(rule); return this; }
        public IEnumerable<IRule<T>> Rules { get { return _rules.OfType<IRule<T>>(); } }
        IEnumerable<IRule> IRuleSet.Rules { get { return _rules; } }

        protected override IValidationResult DoValidate(T actionArgs)
        {
            return ValidationResult.Combine(_rules.Where(x => x.Enabled)
                .Select(x => x is IRule<T> ? ((IRule<T>)x).Validate(actionArgs) : x.Validate((object)actionArgs)).ToArray());
        }
    }
}

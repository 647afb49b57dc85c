/*
 * Wraps a validation delegate in a DynamicRule, registers it, and returns the same rule set so
 * calls can be chained.
 */
using System;

namespace SolmeTix.Validation
{
	public static class RuleSetExtensions
	{
		public static IRuleSet<T> Register<T>(this IRuleSet<T> ruleSet, Func<T, IValidationResult> validator)
		{
			ruleSet.RegisterRule(new DynamicRule<T>(validator));
			return ruleSet;
		}
	}
}

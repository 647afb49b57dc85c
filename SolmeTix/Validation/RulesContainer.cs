/*
 * Tuner that adds validation rules parsed from itself to actions. For each accepted action,
 * argument type and rule set name, it merges the rules parsed from this instance with those parsed
 * from its type. The merged set is added to the action's validator.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Actions;

namespace SolmeTix.Validation
{
	public abstract class RulesContainer<ACTION> : ActionTuner<ACTION>
		where ACTION : IAction
	{
		private interface IParser
		{
			IRuleSet Parse(IValidationContainerParser innerParser, object container, string ruleSet);
		}

		private class Parser<ARGS> : IParser
		{
			public IRuleSet Parse(IValidationContainerParser innerParser, object container, string ruleSet)
			{
				var result = innerParser.Parse<ARGS>(container, ruleSet);
				result.RegisterRules(innerParser.Parse<ARGS>(container.GetType(), ruleSet).Rules);
				return result;
			}
		}

		private IValidationContainerParser _containerParser;

		public RulesContainer()
		{
			_containerParser = ServiceLocator.Current.GetInstance<IValidationContainerParser>();
		}

		protected abstract bool CanTune(ACTION action);

		protected virtual IEnumerable<string> RuleSets
		{
			get
			{
				// By default this yields one null name, so Tune parses once per argument type.
				yield return null;			
			}
		}

		protected abstract IEnumerable<Type> GetValidationArguments(ACTION action);

		protected sealed override void Tune(ACTION action, IActionManager actionManager)
		{
			if(CanTune(action) == false)
				return;

			var argTypes = GetValidationArguments(action);
			foreach (var argType in argTypes)
			{
				// Parser<> is nested in this generic class, so its definition takes two type
				// arguments: ACTION and then ARGS.
				var parser = (IParser) Activator.CreateInstance(typeof (Parser<>).MakeGenericType(typeof (ACTION), argType));
				foreach(var ruleSet in RuleSets)
					action.Validator.AddRule(parser.Parse(_containerParser, this, ruleSet));
			}
		}
	}
}

using System;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Validation {
	/// <summary>
	/// Парсер правил, которые возвращают True при
	/// корректном переданном значении
	/// </summary>
	public class ValidationContainerParserBooleanResult : ValidationContainerParserBase {
		/// <summary>
		/// Accepts rules that take the whole argument object and return bool.
		/// </summary>
		protected override bool Fit(MethodInfo method, Type actionArgsType) {
			return Fit(method, typeof(bool), actionArgsType);
		}

		protected override Func<ARGS, IValidationResult> CreateRuleDelegate<ARGS>(MethodInfo method, object instance, IValidationResult error) {
			// A value-type argument that needs boxing can't be bound, so it is passed through reflection.
			Func<ARGS, bool> ruleDelegate = x => (bool)method.Invoke(instance, new object[] { x });
			if (!typeof(ARGS).IsValueType || method.GetParameters()[0].ParameterType == typeof(ARGS))
				ruleDelegate = (Func<ARGS, bool>)Delegate.CreateDelegate(typeof(Func<ARGS, bool>), instance, method);
			return args => {
				// false is mapped to the given error. There is no Skip result, since the rule sees
				// every argument.
				return ruleDelegate(args) ? ValidationResult.Valid : error;
			};
		}
	}
}

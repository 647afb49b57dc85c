/*
 * Validation rule backed by a delegate. One constructor takes a function that returns a full
 * validation result. The other builds one from a predicate, a message, an exception type and an
 * error level. It yields Valid when the predicate holds and otherwise a result whose kind follows
 * the error level.
 */
using System;
using System.ComponentModel.Composition;

namespace SolmeTix.Validation
{
	public class DynamicRule<T> : Rule<T>
	{
		Func<T, IValidationResult> validator = null;

		public DynamicRule(Func<T, IValidationResult> validator)
		{
			this.validator = validator;
		}

		public DynamicRule(Func<T, bool> validator, string errorMessage, Type exceptionType, ErrorLevel errorLevel)
		{
			this.validator = (actionArgs) =>
			{
				if (validator(actionArgs))
				{
					return ValidationResult.Valid;
				}
				else
				{
					// Error levels other than these three yield Skip rather than a failure, and
					// exceptionType is used only for the Exception level.
					switch (errorLevel)
					{
						case ErrorLevel.Notification:
							return ValidationResult.Notification(errorMessage);
						case ErrorLevel.Warning:
							return ValidationResult.Warning(errorMessage);
						case ErrorLevel.Exception:
							return ValidationResult.Exception(errorMessage, exceptionType);
						default:
							return ValidationResult.Skip;
					}
				}
			};
		}

		protected override IValidationResult DoValidate(T actionArgs)
		{
			return validator(actionArgs);
		}
	}
}

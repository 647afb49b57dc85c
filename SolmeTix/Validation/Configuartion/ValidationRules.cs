/*
 * Empty generic holder whose only member is a public parameterless constructor.
 */
using SolmeTix.Utils;

namespace SolmeTix.Validation.Configuartion
{
	/// <summary>
	/// FluentValidationRuleConfiguration
	/// </summary>
	public class ValidationRules<T>
	{
		public ValidationRules()
		{
		}
	}
}

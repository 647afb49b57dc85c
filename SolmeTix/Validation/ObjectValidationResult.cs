/*
 * Combines per-property validation results with one object-level result. Either part may be null,
 * and then it counts as valid with no errors.
 */
using SolmeTix.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolmeTix.Validation
{
	public class ObjectValidationResult : IValidationResult
	{
		public ObjectValidationResult(IEnumerable<PropertyValidationResult> propertyValidationResults, IValidationResult result)
		{
			PropertyValidationResults = propertyValidationResults;
			ValidationResult = result;
		}

		public IEnumerable<PropertyValidationResult> PropertyValidationResults { get; private set; }

		private bool IsValidPropertyResults()
		{
			if (PropertyValidationResults == null)
				return true;
			foreach (var r in PropertyValidationResults)
				if (!r.IsValid)
					return false;
			return true;
		}

		public bool IsValid
		{
			// Property results are checked first and short-circuit the object-level check.
			get { return IsValidPropertyResults() && (ValidationResult == null || ValidationResult.IsValid); }
		}

		public IValidationResult ValidationResult { get; private set; }

		public IEnumerable<IErrorInfo> Errors
		{
			get
			{
				// A new list is built on each read, with property errors first and then
				// object-level ones.
				var errors = new List<IErrorInfo>();
				if (PropertyValidationResults != null)
					foreach (var result in PropertyValidationResults)
						errors.AddRange(result.Errors);
				if (ValidationResult != null)
					errors.AddRange(ValidationResult.Errors);
				return errors;
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			// This relies on Errors returning a List. Texts are joined with a semicolon and a line
			// break: errors A and B give "A;" plus a newline plus "B", and no errors give an empty
			// string.
			var list = Errors as List<IErrorInfo>;
			if (list.Count == 0)
				return string.Empty;
			sb.Append(list[0].ErrorText);
			for (int i = 1; i < list.Count; ++i)
			{
				sb.AppendLine(";");
				sb.Append(list[i].ErrorText);
			}
			return sb.ToString();
		}
	}
}

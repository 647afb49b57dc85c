/*
 * Validates action arguments into an IValidationResult, taking an ExceptionAction for exception
 * handling, and holds a list of rules plus an extensible argument converter.
 */
using System.Collections.Generic;
using SolmeTix.Validation;

namespace SolmeTix.Actions
{
    public interface IActionValidator
    {
        IValidationResult Validate<ARGS>(ARGS args, ExceptionAction actionOnException);
        IExtentableArgumentConverter ArgumentConverter { get; }
        void AddRule(IRule validationRule);
        IEnumerable<IRule> Rules { get; }
    }
}

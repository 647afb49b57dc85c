/*
 * Validity flag plus the errors found.
 */
using System.Collections.Generic;

namespace SolmeTix.Validation
{
    public interface IValidationResult
    {
        bool IsValid { get; }
        IEnumerable<IErrorInfo> Errors { get; }
    }
}

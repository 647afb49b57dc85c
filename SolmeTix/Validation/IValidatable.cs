/*
 * Validates an object argument and returns an IValidationResult.
 */
namespace SolmeTix.Validation
{
    public interface IValidatable
    {
        IValidationResult Validate(object actionArgs);
    }
}

/*
 * Typed Validate overload added on top of the object-based one.
 */
namespace SolmeTix.Validation
{
    public interface IValidatable<T> : IValidatable
    {
        IValidationResult Validate(T actionArgs);
    }
}

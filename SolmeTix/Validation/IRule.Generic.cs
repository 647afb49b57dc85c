namespace SolmeTix.Validation
{
    /// <summary>
    /// A rule for action arguments of type T.
    /// </summary>
    public interface IRule<T> : IRule, IValidatable<T>
    {
    }
}

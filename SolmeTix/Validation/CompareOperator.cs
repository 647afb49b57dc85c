/*
 * Comparison operators: equal, not equal and the four ordering tests.
 */
namespace SolmeTix.Validation
{
    public enum CompareOperator
    {
        Equal,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual,
        NotEqual
    }
}

/*
 * Options for handling an exception, with Default as the first value.
 */
namespace SolmeTix.Validation
{
    public enum ExceptionAction
    {
        Default,

        Throw,

        Cancel,

        Ignore,

        Skip
    }
}

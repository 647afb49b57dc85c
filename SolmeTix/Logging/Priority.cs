/*
 * Log message priorities, with None as the default zero value.
 */
namespace SolmeTix.Logging
{
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}

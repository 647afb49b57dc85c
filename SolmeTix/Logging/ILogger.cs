/*
 * Logging sink that takes a message with its category and priority.
 */
namespace SolmeTix.Logging
{
    public interface ILogger
    {
        void Log(string message, Category category, Priority priority);
    }
}

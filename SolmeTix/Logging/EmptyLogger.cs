/*
 * ILogger whose Log discards every message, category and priority.
 */
using System.ComponentModel;

using SolmeTix.Proxy;

namespace SolmeTix.Logging
{
    public class EmptyLogger :
        ILogger
    {
        public void Log(string message, Category category, Priority priority)
        {}
    }
}

/*
 * Writes log messages to System.Diagnostics.Trace, as errors for the Exception category and as
 * information otherwise; priority has no effect.
 */
using System;
using System.Diagnostics;

namespace SolmeTix.Logging
{
    public class TraceLogger : ILogger
    {
        public void Log(string message, Category category, Priority priority)
        {
            if (category == Category.Exception)
                Trace.TraceError(message);
            else
                Trace.TraceInformation(message);
        }
    }
}

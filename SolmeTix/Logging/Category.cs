/*
 * Log message categories passed to ILogger.Log.
 */
using System;

namespace SolmeTix.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }
}

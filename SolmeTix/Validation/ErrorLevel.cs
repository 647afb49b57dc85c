/*
 * Error severity levels, from None at zero up to Exception at three.
 */
using System;

namespace SolmeTix.Validation
{
    public enum ErrorLevel
    {
        None = 0,
        Notification = 1,
        Warning = 2,
        Exception = 3,
    }
}

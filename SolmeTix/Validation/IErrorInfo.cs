/*
 * Error text and severity level, plus an Exception obtained through GetException.
 */
using System;

namespace SolmeTix.Validation
{
    public interface IErrorInfo
    {
        string ErrorText { get; }
        ErrorLevel ErrorLevel { get; }
        Exception GetException();
    }
}

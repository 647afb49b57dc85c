/*
 * A warning-level error that carries only its text; GetException returns null, so it holds no
 * exception.
 */
using System;

namespace SolmeTix.Validation
{
    public class WarningErrorInfo : IErrorInfo
    {
        public WarningErrorInfo(string errorText)
        {
            ErrorText = errorText;
        }

        #region IErrorInfo Members

        public string ErrorText { get; private set; }

        ErrorLevel IErrorInfo.ErrorLevel
        {
            get { return ErrorLevel.Warning; }
        }

        Exception IErrorInfo.GetException()
        {
            return null;
        }

        #endregion
    }
}

/*
 * A notification-level error that carries only its text; GetException returns null, so it holds no
 * exception.
 */
using System;

namespace SolmeTix.Validation
{
    public class NotificationErrorInfo : IErrorInfo
    {
        public NotificationErrorInfo(string errorText)
        {
            ErrorText = errorText;
        }

        #region IErrorInfo Members

        public string ErrorText { get; private set; }

        ErrorLevel IErrorInfo.ErrorLevel
        {
            get { return ErrorLevel.Notification; }
        }

        Exception IErrorInfo.GetException()
        {
            return null;
        }

        #endregion
    }
}

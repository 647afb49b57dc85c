/*
 * An exception-level validation error that holds either a ready exception or a factory creating
 * one on first access, then caches it. Its error text is the exception's message, so reading the
 * text runs the factory. The text-and-type constructor builds such a factory.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
    public class ExceptionErrorInfo : IErrorInfo
    {
        private Func<Exception> exceptionFactory;
        private Exception exception;

        public ExceptionErrorInfo(Func<Exception> exceptionFactory)
        {
            Guard.Null(() => exceptionFactory);
            this.exceptionFactory = exceptionFactory;
        }

        public ExceptionErrorInfo(Exception exception)
        {
            Guard.Null(() => exception);
            this.exception = exception;
        }

        public ExceptionErrorInfo(string errorText, Type exceptionType)
        {
            // A null type falls back to ArgumentException.
            exceptionType = exceptionType ?? typeof(ArgumentException);
            // The type needs a constructor taking one string; otherwise the factory yields null or
            // throws.
            // ArgumentNullException and ArgumentOutOfRangeException take paramName first.
            this.exceptionFactory = () => (exceptionType == typeof(ArgumentNullException) || exceptionType == typeof(ArgumentOutOfRangeException)
                ? Activator.CreateInstance(exceptionType, null, errorText)
                : Activator.CreateInstance(exceptionType, errorText)) as Exception;
        }

        public Exception Exception
        {
            get
            {
                // The factory runs only while nothing is cached; if it returns null, it runs again
                // on the next access.
                if (exception == null)
                {
                    exception = exceptionFactory();
                }
                return exception;
            }
        }

        #region IErrorInfo Members

        string IErrorInfo.ErrorText
        {
            // Reading the text creates the exception if it does not exist yet, so a failing
            // factory also fails here.
            get { return Exception.Message; }
        }

        ErrorLevel IErrorInfo.ErrorLevel
        {
            get { return ErrorLevel.Exception; }
        }

        System.Exception IErrorInfo.GetException()
        {
            return Exception;
        }
        #endregion
    }
}

/*
 * Builds and merges validation results. Success is the shared Valid instance. Every failure,
 * whether exception, warning or notification, is an ErrorResult that holds a list of error infos
 * and reports IsValid false. A null result stands for Skip: IsValid treats it as valid and Combine
 * accepts it, so results from validators that did no checking can be merged with the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolmeTix.Validation
{
    /// <summary>
    /// Defines basic static methods neccessary for dealing with validation results.
    /// </summary>
    public static class ValidationResult
    {
        #region Nested type: ErrorResult
        private class ErrorResult : IValidationResult
        {
            private List<IErrorInfo> _errors;

            public ErrorResult(IErrorInfo error)
            {
                _errors = new List<IErrorInfo>() { error };
            }

            public ErrorResult(IEnumerable<IErrorInfo> errors)
            {
                // The list constructor copies the errors, so later changes to the caller's
                // sequence or array do not affect this result.
                _errors = new List<IErrorInfo>(errors);
            }

            public bool IsValid
            {
                get { return false; }
            }

            IEnumerable<IErrorInfo> IValidationResult.Errors
            {
                get { return _errors; }
            }

            /// <summary>
            /// Joins the error texts with a semicolon and a line break. For example, errors "A" and
            /// "B" give "A;", a newline, then "B", with no separator after the last.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.Append(_errors[0].ErrorText);

                for (int i = 1; i < _errors.Count; i++)
                {
                    sb.AppendLine(";");
                    sb.Append(_errors[i].ErrorText);
                }

                return sb.ToString();
            }
        }
        #endregion

        /// <summary>
        /// A single shared instance, so every success produced here is this same object.
        /// </summary>
        public static readonly IValidationResult Valid = new ValidResult();
        /// <summary>
        /// Validation result that means that validator does not perform any validation and checks, and validation result must be derived by another way.
        /// </summary>
        public static readonly IValidationResult Skip = null;


        /// <summary>
        /// Constructs error validation result based on error info objects
        /// </summary>
        public static IValidationResult Errors(params IErrorInfo[] errors)
        {
            return new ErrorResult(errors);
        }

        public static IValidationResult Error(string errorMessage, ErrorLevel errorLevel, Type exceptionType)
        {
            switch (errorLevel)
            {
                case ErrorLevel.Notification: return ValidationResult.Notification(errorMessage);
                case ErrorLevel.Warning: return ValidationResult.Warning(errorMessage);

                // The Exception level and any unrecognised level both produce an error of
                // exceptionType (ArgumentException when it is null).
                case ErrorLevel.Exception:
                default:
                    return ValidationResult.Exception(errorMessage, exceptionType);

            }
        }

        /// <summary>
        /// The Exception overloads each wrap one ExceptionErrorInfo and differ only in how the
        /// exception is given: by type, by factory or by instance.
        /// </summary>
        public static IValidationResult Exception<EXCEPTION>(string message) where EXCEPTION : Exception
        {
            return new ErrorResult(new ExceptionErrorInfo(message, typeof(EXCEPTION)));
        }

        public static IValidationResult Exception(string message, Type exceptionType)
        {
            return new ErrorResult(new ExceptionErrorInfo(message, exceptionType));
        }

        public static IValidationResult Exception(Func<Exception> exceptionFactory)
        {
            return new ErrorResult(new ExceptionErrorInfo(exceptionFactory));
        }

        public static IValidationResult Exception(Exception exception)
        {
            return new ErrorResult(new ExceptionErrorInfo(exception));
        }

        public static IValidationResult Warning(string message)
        {
            return new ErrorResult(new WarningErrorInfo(message));
        }

        public static IValidationResult Notification(string message)
        {
            return new ErrorResult(new NotificationErrorInfo(message));
        }

        /// <summary>
        /// As an extension method it also runs on a null receiver, and it returns true for Skip.
        /// </summary>
        public static bool IsValid(this IValidationResult validationResult)
        {
            return validationResult == null || validationResult.IsValid;//In the worst case result will be skipped;
        }

        public static IValidationResult Combine(params IValidationResult[] results)
        {
            // Empty input and a single null both give Valid. With two or more results the fold
            // starts from Valid and merges them pairwise in order.
            if (results.Length == 0)
                return Valid;

            if (results.Length == 1)
                return results[0] ?? Valid;

            IValidationResult result = Valid;
            foreach (var item in results)
                result = Combine(result, item);

            return result;
        }

        public static IValidationResult Combine(this IValidationResult first, IValidationResult second)
        {
            if (first == null && second == null)
                return Valid;

            // A null or valid first yields second as it is, so Combine(Valid, null) returns null
            // (Skip) rather than Valid. An invalid side is kept because the other side is dropped
            // only when it is null or valid.
            if(first == null || first.IsValid)
                return second;

            if (second == null || second.IsValid)
                return first;

            // Errors keep their order: all of first's errors, then all of second's.
            var combinedErrors = new List<IErrorInfo>(first.Errors);
            combinedErrors.AddRange(second.Errors);

            return new ErrorResult(combinedErrors);
        }

        private class ValidResult : IValidationResult
        {
            public bool IsValid
            {
                get { return true; }
            }

            public IEnumerable<IErrorInfo> Errors
            {
                get { return emptyError; }
            }
        }

        /// <summary>
        /// This shared empty array is returned as the Errors of the Valid result.
        /// </summary>
        private static IEnumerable<IErrorInfo> emptyError = new IErrorInfo[] {};
    }
}

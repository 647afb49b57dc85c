using System;
using System.Globalization;
using log4net;
using log4net.Core;
using log4net.Repository;
using log4net.Util;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Extended ILogger implementation
    /// </summary>
    public class ExtendedLogImpl : LogImpl, IExtendedLog
    {
        /// <summary>
        /// The fully qualified name of this declaring type not the type of any subclass.
        /// </summary>
        private static readonly Type _thisDeclaringType = typeof(ExtendedLogImpl);

        /// <summary>
        /// Define default Notice level
        /// </summary>
        private static readonly Level _defaultLevelNotice = Level.Notice;

        /// <summary>
        /// Define default Trace level
        /// </summary>
        private static readonly Level _defaultLevelTrace = Level.Trace;

        /// <summary>
        /// Define default Verbose level
        /// </summary>
        private static readonly Level _defaultLevelVerbose = Level.Verbose;

        /// <summary>
        /// The Notice level for this logger
        /// </summary>
        private Level _levelNotice;

        /// <summary>
        /// The Trace level for this logger
        /// </summary>
        private Level _levelTrace;

        /// <summary>
        /// The Verbose level for this logger
        /// </summary>
        private Level _levelVerbose;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedLogImpl" /> class.
        /// </summary>
        /// <param name="logger">The underlying <see cref="ILogger" /> to wrap.</param>
        public ExtendedLogImpl(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Reload the levels (quickly) for this logger
        /// </summary>
        protected override void ReloadLevels(ILoggerRepository repository)
        {
            // Called by the base constructor and again when the repository configuration changes,
            // so the three level fields follow the current configuration. The base call reloads
            // the standard levels as well.
            base.ReloadLevels(repository);

            // LookupWithDefault returns the level of the same name from the repository map and
            // registers the default when it is absent. This lets configuration redefine the value
            // of Notice, Trace and Verbose.
            _levelNotice = repository.LevelMap.LookupWithDefault(_defaultLevelNotice);
            _levelTrace = repository.LevelMap.LookupWithDefault(_defaultLevelTrace);
            _levelVerbose = repository.LevelMap.LookupWithDefault(_defaultLevelVerbose);
        }

        #region Notice

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Notice(object message)
        {
            // Passing this class as the declaring type lets log4net skip its frames when it
            // resolves the caller location. There is no enabled check here because Logger.Log
            // filters by level itself, and passing the message object costs nothing.
            Logger.Log(_thisDeclaringType, _levelNotice, message, null);
        }

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        public void Notice(object message, Exception exception)
        {
            // The exception is passed separately so that layouts can render its stack trace.
            Logger.Log(_thisDeclaringType, _levelNotice, message, exception);
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Notice" /> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// <para>
        /// The message will be formatted in the context of the <see cref="CultureInfo.InvariantCulture"/>
        /// </para>
        /// </remarks>
        public void NoticeFormat(string format, params object[] args)
        {
            // Checked first so that no SystemStringFormat is built for a disabled level.
            if (IsNoticeEnabled)
            {
                // SystemStringFormat formats lazily, when an appender renders the message. The
                // invariant culture keeps numbers and dates culture-independent, so 1.5 never
                // becomes "1,5".
                Logger.Log(_thisDeclaringType, _levelNotice, new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Notice" /> level.
        /// </summary>
        /// <param name="provider">An <see cref="IFormatProvider" /> that supplies culture-specific formatting information</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// </remarks>
        public void NoticeFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsNoticeEnabled)
            {
                // The caller's provider decides how numbers and dates are formatted.
                Logger.Log(_thisDeclaringType, _levelNotice, new SystemStringFormat(provider, format, args), null);
            }
        }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Notice" /> level.
        /// </summary>
        public bool IsNoticeEnabled
        {
            // True only when the repository threshold and the logger's effective level both allow
            // Notice. The result changes when the configuration reloads.
            get { return Logger.IsEnabledFor(_levelNotice); }
        }

        #endregion Notice

        #region Trace

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Trace(object message)
        {
            // Same pattern as Notice, with the Trace level taken from the repository map.
            Logger.Log(_thisDeclaringType, _levelTrace, message, null);
        }

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        public void Trace(object message, Exception exception)
        {
            Logger.Log(_thisDeclaringType, _levelTrace, message, exception);
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Trace" /> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// <para>
        /// The message will be formatted in the context of the <see cref="CultureInfo.InvariantCulture"/>
        /// </para>
        /// </remarks>
        public void TraceFormat(string format, params object[] args)
        {
            // Skips building the formatter when Trace is disabled.
            if (IsTraceEnabled)
            {
                Logger.Log(_thisDeclaringType, _levelTrace, new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Trace" /> level.
        /// </summary>
        /// <param name="provider">An <see cref="IFormatProvider" /> that supplies culture-specific formatting information</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// </remarks>
        public void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsTraceEnabled)
            {
                Logger.Log(_thisDeclaringType, _levelTrace, new SystemStringFormat(provider, format, args), null);
            }
        }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Trace" /> level.
        /// </summary>
        public bool IsTraceEnabled
        {
            // Reflects the Trace level as last reloaded from the repository map.
            get { return Logger.IsEnabledFor(_levelTrace); }
        }

        #endregion Trace

        #region Verbose

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Verbose(object message)
        {
            // Same pattern as Notice, with the Verbose level taken from the repository map.
            Logger.Log(_thisDeclaringType, _levelVerbose, message, null);
        }

        /// <summary>
        /// This generic form is intended to be used by wrappers to log objects.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including its stack trace.</param>
        public void Verbose(object message, Exception exception)
        {
            Logger.Log(_thisDeclaringType, _levelVerbose, message, exception);
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Verbose" /> level.
        /// </summary>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// <para>
        /// The message will be formatted in the context of the <see cref="CultureInfo.InvariantCulture"/>
        /// </para>
        /// </remarks>
        public void VerboseFormat(string format, params object[] args)
        {
            // Skips building the formatter when Verbose is disabled.
            if (IsVerboseEnabled)
            {
                Logger.Log(_thisDeclaringType, _levelVerbose, new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null);
            }
        }

        /// <summary>
        /// Logs a formatted message string with the <see cref="Level.Verbose" /> level.
        /// </summary>
        /// <param name="provider">An <see cref="IFormatProvider" /> that supplies culture-specific formatting information</param>
        /// <param name="format">A String containing zero or more format items</param>
        /// <param name="args">An Object array containing zero or more objects to format</param>
        /// <remarks>
        /// <para>
        /// The message is formatted using the default object formatting
        /// rules.
        /// </para>
        /// </remarks>
        public void VerboseFormat(IFormatProvider provider, string format, params object[] args)
        {
            if (IsVerboseEnabled)
            {
                Logger.Log(_thisDeclaringType, _levelVerbose, new SystemStringFormat(provider, format, args), null);
            }
        }

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="Level.Verbose" /> level.
        /// </summary>
        public bool IsVerboseEnabled
        {
            // Reflects the Verbose level as last reloaded from the repository map.
            get { return Logger.IsEnabledFor(_levelVerbose); }
        }

        #endregion Verbose
    }
}

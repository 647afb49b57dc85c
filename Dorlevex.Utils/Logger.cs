/*
 * Static logging facade over one IExtendedLog shared by all callers. The static constructor
 * fetches that logger and configures log4net from the application's configuration file, watching
 * it for changes; Configure later loads and watches another file. The level methods forward to the
 * matching format methods. LogException turns an exception into separate message, target and stack
 * entries at a chosen level. LogWithInnerException does the same for the exception and then for
 * each of its inner exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net.Config;

namespace Dorlevex.Utils
{
    public static class Logger
    {
        private static readonly IExtendedLog _log;

        static Logger()
        {
            // Every message from this facade goes to this one logger, named after ExtendedLogImpl,
            // whichever class calls it.
            _log = ExtendedLogManager.GetLogger(typeof(ExtendedLogImpl));
            XmlConfigurator.ConfigureAndWatch(new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
        }

        public static void Configure(string configPath)
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(configPath));
        }

        public static void FatalFormatted(string format, params object[] args)
        {
            _log.FatalFormat(format, args);
        }

        public static void ErrorFormatted(string format, params object[] args)
        {
            _log.ErrorFormat(format, args);
        }

        public static void Error(string message, Exception exception)
        {
            _log.Error(message, exception);
        }

        public static void WarnFormatted(string format, params object[] args)
        {
            _log.WarnFormat(format, args);
        }

        public static void NoticeFormatted(string format, params object[] args)
        {
            _log.NoticeFormat(format, args);
        }

        public static void InfoFormatted(string format, params object[] args)
        {
            _log.InfoFormat(format, args);
        }

        /// <summary>
        /// Debug methods
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugFormatted(string format, params object[] args)
        {
            // Calls to DebugFormatted are removed at compile time from calling code built without
            // the DEBUG symbol.
            _log.DebugFormat(format, args);
        }

        /// <summary>
        /// Trace methods
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceFormatted(string format, params object[] args)
        {
            // Calls to TraceFormatted are removed at compile time from calling code built without
            // TRACE, and that includes the Trace case of LogException in this class.
            _log.TraceFormat(format, args);
        }

        public static void VerboseFormatted(string format, params object[] args)
        {
            _log.VerboseFormat(format, args);
        }

        public static bool IsDebugEnabled
        {
            get { return _log.IsDebugEnabled; }
        }

        public static bool IsInfoEnabled
        {
            get { return _log.IsInfoEnabled; }
        }

        public static bool IsWarnEnabled
        {
            get { return _log.IsWarnEnabled; }
        }

        public static bool IsErrorEnabled
        {
            get { return _log.IsErrorEnabled; }
        }

        public static bool IsFatalEnabled
        {
            get { return _log.IsFatalEnabled; }
        }

        public static bool IsVerboseEnabled
        {
            get { return _log.IsVerboseEnabled; }
        }

        #region Extensions to ILog

        /// <summary>
        /// This is separate from log4net's Level type. It only selects which forwarding method
        /// LogException uses.
        /// </summary>
        public enum Level
        {
            Error,
            Info,
            Trace,
            Verbose
        }

        public static void LogException(Exception exc)
        {
            LogException(exc, Level.Error);
        }

        public static void LogException(Exception exc, Level level)
        {
            // When TargetSite is null, target stays empty and an empty entry is still logged.
            var target = "";
            if (exc.TargetSite != null)
            {
                var declaringType = exc.TargetSite.DeclaringType != null ? exc.TargetSite.DeclaringType.FullName : "";
                target = String.Format("Target: {0}, {1}", exc.TargetSite, declaringType);
            }

            switch (level)
            {
                case Level.Error:
                    ErrorFormatted("Message: {0}", exc.Message);
                    ErrorFormatted(target);
                    ErrorFormatted("Stack: {0}", exc.StackTrace);
                    break;

                case Level.Info:
                    InfoFormatted("Message: {0}", exc.Message);
                    InfoFormatted(target);
                    InfoFormatted("Stack: {0}", exc.StackTrace);
                    break;

                case Level.Trace:
                    TraceFormatted("Message: {0}", exc.Message);
                    TraceFormatted(target);
                    TraceFormatted("Stack: {0}", exc.StackTrace);
                    break;

                case Level.Verbose:
                    VerboseFormatted("Message: {0}", exc.Message);
                    VerboseFormatted(target);
                    VerboseFormatted("Stack: {0}", exc.StackTrace);
                    break;

                // Reached only by a value cast to Level that lies outside the four named members.
                // It logs at error level and adds a usage note.
                default:
                    ErrorFormatted("Message: {0}", exc.Message);
                    ErrorFormatted(target);
                    ErrorFormatted("Stack: {0}", exc.StackTrace);
                    ErrorFormatted("Wrong usage of logger: enum item is not defined.");
                    break;
            }
        }

        public static void LogWithInnerException(Exception exc)
        {
            LogWithInnerException(exc, Level.Error);
        }

        public static void LogWithInnerException(Exception exc, Level level)
        {
            // Null ends the recursion. Each level of nesting logs its three entries before
            // recursing into InnerException, so the outermost exception comes first.
            if (exc == null)
                return;

            LogException(exc, level);

            LogWithInnerException(exc.InnerException, level);
        }

        #endregion Extensions to ILog
    }
}

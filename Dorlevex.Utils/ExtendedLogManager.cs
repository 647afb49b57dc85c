/*
 * Hands out log4net loggers wrapped as IExtendedLog. The overloads mirror log4net's own lookups:
 * by repository name, by assembly, or by the calling assembly. Each lookup asks LoggerManager for
 * the plain ILogger and passes it through the shared WrapperMap. The map builds a wrapper through
 * WrapperCreationHandler and hands back the same wrapper for the same logger on later calls. The
 * cast to IExtendedLog holds because the handler only ever creates ExtendedLogImpl.
 */
using System.Reflection;
using log4net;
using log4net.Core;

namespace Dorlevex.Utils
{
    public class ExtendedLogManager
    {
        private static readonly WrapperMap _wrapperMap = new WrapperMap(WrapperCreationHandler);

        #region Private Constructors

        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private ExtendedLogManager()
        { }

        #endregion Private Constructors

        public static IExtendedLog Exists(string name)
        {
            // GetCallingAssembly is evaluated here, so the repository comes from the assembly that
            // called this overload rather than from this library.
            return Exists(Assembly.GetCallingAssembly(), name);
        }

        public static IExtendedLog Exists(string domain, string name)
        {
            return WrapLogger(LoggerManager.Exists(domain, name));
        }

        public static IExtendedLog Exists(Assembly assembly, string name)
        {
            return WrapLogger(LoggerManager.Exists(assembly, name));
        }

        public static IExtendedLog[] GetCurrentLoggers()
        {
            return GetCurrentLoggers(Assembly.GetCallingAssembly());
        }

        public static IExtendedLog[] GetCurrentLoggers(string domain)
        {
            return WrapLoggers(LoggerManager.GetCurrentLoggers(domain));
        }

        public static IExtendedLog[] GetCurrentLoggers(Assembly assembly)
        {
            return WrapLoggers(LoggerManager.GetCurrentLoggers(assembly));
        }

        public static IExtendedLog GetLogger(string name)
        {
            return GetLogger(Assembly.GetCallingAssembly(), name);
        }

        public static IExtendedLog GetLogger(string domain, string name)
        {
            return WrapLogger(LoggerManager.GetLogger(domain, name));
        }

        public static IExtendedLog GetLogger(Assembly assembly, string name)
        {
            return WrapLogger(LoggerManager.GetLogger(assembly, name));
        }

        public static IExtendedLog GetLogger(System.Type type)
        {
            // Uses the type's full name as the logger name, within the caller's repository.
            return GetLogger(Assembly.GetCallingAssembly(), type.FullName);
        }

        public static IExtendedLog GetLogger(string domain, System.Type type)
        {
            return WrapLogger(LoggerManager.GetLogger(domain, type));
        }

        public static IExtendedLog GetLogger(Assembly assembly, System.Type type)
        {
            return WrapLogger(LoggerManager.GetLogger(assembly, type));
        }

        #region Private Static Methods

        private static IExtendedLog WrapLogger(ILogger logger)
        {
            return (IExtendedLog)_wrapperMap.GetWrapper(logger);
        }

        private static IExtendedLog[] WrapLoggers(ILogger[] loggers)
        {
            // The output keeps the input order, and an empty array gives an empty array.
            var results = new IExtendedLog[loggers.Length];
            for (var i = 0; i < loggers.Length; i++)
            {
                results[i] = WrapLogger(loggers[i]);
            }
            return results;
        }

        private static ILoggerWrapper WrapperCreationHandler(ILogger logger)
        {
            return new ExtendedLogImpl(logger);
        }

        #endregion Private Static Methods
    }
}

using System;
using log4net;
using log4net.Config;
using log4net.Core;

namespace Dorlevex.Utils
{
    public interface IExtendedLog : ILog
    {
        #region Notice
        void Notice(object message);

        void Notice(object message, Exception exception);

        void NoticeFormat(string format, params object[] args);

        bool IsNoticeEnabled { get; }
        #endregion Notice

        #region Trace
        void Trace(object message);

        void Trace(object message, Exception exception);

        void TraceFormat(string format, params object[] args);

        bool IsTraceEnabled { get; }
        #endregion Trace

        #region Verbose
        void Verbose(object message);

        void Verbose(object message, Exception exception);

        void VerboseFormat(string format, params object[] args);

        bool IsVerboseEnabled { get; }
        #endregion Verbose
    }
}

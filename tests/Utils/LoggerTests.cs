using System;
using System.IO;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ExtraLevelsAndInnerExceptionsAreLogged()
        {
            var dir = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var log = Path.Combine(dir, "test.log");
            var config = Path.Combine(dir, "log4net.config");
            File.WriteAllText(config, "<log4net><appender name=\"f\" type=\"log4net.Appender.FileAppender\"><file value=\"" + log +
                "\" /><layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"LOG %level %message%newline\" /></layout></appender>" +
                "<root><level value=\"ALL\" /><appender-ref ref=\"f\" /></root></log4net>");
            Logger.Configure(config);

            Logger.NoticeFormatted("notice {0}", 1);
            Logger.TraceFormatted("trace {0}", 2);
            Logger.VerboseFormatted("verbose {0}", 3);
            try
            {
                try
                {
                    throw new InvalidOperationException("inner");
                }
                catch (Exception inner)
                {
                    throw new ApplicationException("outer", inner);
                }
            }
            catch (Exception outer)
            {
                Logger.LogWithInnerException(outer, Logger.Level.Verbose);
            }

            string text;
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Contains("LOG NOTICE notice 1", text);
            Assert.Contains("LOG TRACE trace 2", text);
            Assert.Contains("LOG VERBOSE verbose 3", text);
            Assert.Contains("LOG VERBOSE Message: outer", text);
            Assert.Contains("LOG VERBOSE Message: inner", text);
            Assert.Contains("LOG VERBOSE Target: ", text);
            Assert.Contains("LOG VERBOSE Stack: ", text);
            Assert.Contains("ExtraLevelsAndInnerExceptionsAreLogged", text);
        }
    }
}

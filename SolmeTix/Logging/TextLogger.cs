/*
 * Writes each log entry as a single formatted line to a given text writer or, by default, to the
 * console output.
 */
using System;
using System.Globalization;
using System.IO;
using SolmeTix.Properties;

namespace SolmeTix.Logging
{
    public class TextLogger : ILogger, IDisposable
    {
        private readonly TextWriter writer;

        public TextLogger() : this(Console.Out) { }

        public TextLogger(TextWriter writer)
        {
            // A null writer is rejected here, so Log never checks it.
            if (writer == null)
                throw new ArgumentNullException("writer");

            this.writer = writer;
        }

        #region ILogger Members

        public void Log(string message, Category category, Priority priority)
        {
            // The resource pattern receives the current local time, the category name in upper
            // case, the message and the priority as arguments 0 to 3, formatted with the invariant
            // culture.
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.DefaultTextLoggerPattern,
                                           DateTime.Now, category.ToString().ToUpper(CultureInfo.InvariantCulture), message, priority));
        }

        #endregion

        protected virtual void Dispose(bool disposing)
        {
            // The writer is disposed with the logger, except when it is the shared Console.Out.
            if (disposing && writer != null && !ReferenceEquals(writer, Console.Out))
                writer.Dispose();
        }

    #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

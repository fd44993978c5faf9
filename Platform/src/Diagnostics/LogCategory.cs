/*
 * Writes one named category's entries to PlatformLogger, and each overload asks
 * PlatformLogger.IsEnabled before it builds anything. Every path ends in the (level, message)
 * Write, which stamps the entry with the local time and this category's name. The format,
 * exception and delegate overloads check the level first, so formatting, concatenation or the
 * delegate call is skipped when the level is off. The performance helpers write fixed texts at the
 * Performance level.
 */
namespace Platform.Diagnostics
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Writes the log entries of one class (or named area) to the platform log.
    /// </summary>
    internal sealed class LogCategory
    {
        /// <summary>
        /// The Category of each entry; it is the type's FullName when built from a Type.
        /// </summary>
        private readonly string name;

        public LogCategory(Type type)
            : this(type.FullName)
        {
        }

        public LogCategory(string name)
        {
            this.name = name;
        }

        public void Write(DiagnosticLogLevel level, string message)
        {
            if (PlatformLogger.IsEnabled(level))
            {
                // PlatformLogger hands the entry to its listeners under its lock, so this call
                // returns only after every listener has written it.
                PlatformLogger.Write(new LogEntry { Time = DateTimeOffset.Now, Level = level, Category = this.name, Message = message });
            }
        }

        public void Write(DiagnosticLogLevel level, string format, params object[] args)
        {
            if (PlatformLogger.IsEnabled(level))
            {
                // The invariant culture keeps numbers and dates in one form whatever the device's
                // culture. The inner Write checks the level again before writing.
                this.Write(level, string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public void Write(DiagnosticLogLevel level, Exception exception, string message)
        {
            if (PlatformLogger.IsEnabled(level))
            {
                // Concatenation uses the exception's ToString, so the text holds its type, message
                // and stack trace, as in "Load failed: System.IO.IOException: ...". A null
                // exception leaves only "message: ".
                this.Write(level, message + ": " + exception);
            }
        }

        public void WriteInfoDelegate(Func<string> message)
        {
            this.WriteDelegate(DiagnosticLogLevel.Info, message);
        }

        public void WriteVerboseDelegate(Func<string> message)
        {
            this.WriteDelegate(DiagnosticLogLevel.Verbose, message);
        }

        public void WriteWarningDelegate(Func<string> message)
        {
            this.WriteDelegate(DiagnosticLogLevel.Warning, message);
        }

        public void WriteErrorDelegate(Func<string> message)
        {
            this.WriteDelegate(DiagnosticLogLevel.Error, message);
        }

        public void WriteExceptionDelegate(Func<string> message)
        {
            this.WriteDelegate(DiagnosticLogLevel.Exception, message);
        }

        public void WriteNetworkDownloadStart(string url)
        {
            // Pairs with WriteNetworkDownloadStop for the same URL, so the two entries' times
            // bracket the download.
            this.Write(DiagnosticLogLevel.Performance, "Network download start: " + url);
        }

        public void WriteNetworkDownloadStop(string url)
        {
            this.Write(DiagnosticLogLevel.Performance, "Network download stop: " + url);
        }

        public void WriteQueryServiceFetchObjectAsyncStop(string url)
        {
            this.Write(DiagnosticLogLevel.Performance, "Query service fetch stop: " + url);
        }

        public void ConfigurationDeserializeStart()
        {
            this.Write(DiagnosticLogLevel.Performance, "Configuration deserialize start");
        }

        public void ConfigurationDeserializeStop()
        {
            this.Write(DiagnosticLogLevel.Performance, "Configuration deserialize stop");
        }

        public void GetCurrentMarketInfoStop()
        {
            this.Write(DiagnosticLogLevel.Performance, "Get current market info stop");
        }

        private void WriteDelegate(DiagnosticLogLevel level, Func<string> message)
        {
            // The message is built only when it will be written.
            if (PlatformLogger.IsEnabled(level))
            {
                this.Write(level, message());
            }
        }
    }
}

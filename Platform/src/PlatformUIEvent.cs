namespace Platform
{
    using Platform.Diagnostics;

    /// <summary>
    /// Defines a Platform UI event
    /// </summary>
    public sealed class PlatformUIEvent
    {
        /// <summary>
        /// this is going to be a fixed number that we define
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// This is the message to know the happended event
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Category for the Diagnostic Logger
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(PlatformUIEvent));

        /// <summary>
        /// Events happened in the App
        /// </summary>
        public void LogEvent()
        {
            // Only Message is written, at Info level; Code is not included in the log entry.
            classLogger.Write(DiagnosticLogLevel.Info, this.Message);
        }
    }
}

namespace Platform.Diagnostics
{
    /// <summary>
    /// Describes the detail for diagnostic logging. Any log command is always accompanied by
    /// a log level at which it is emitted.
    /// </summary>
    internal enum DiagnosticLogLevel
    {
        /// <summary>
        /// Turns off all instrumentation.
        /// </summary>
        Off = 0,
        /// <summary>
        /// Special log level used to emit performance data.
        /// </summary>
        Performance,
        /// <summary>
        /// Conditions which should terminate the application to be logged.
        /// </summary>
        Critical,
        /// <summary>
        /// Handled exception occurrences.
        /// </summary>
        Exception,
        /// <summary>
        /// Conditions that indicate a problem was encountered.
        /// </summary>
        Error,
        /// <summary>
        /// Conditions that may indicate a problem to be logged.
        /// </summary>
        Warning,
        /// <summary>
        /// High-level information (example:Method entry/exit).
        /// </summary>
        Info,
        /// <summary>
        /// Detailed information needed to trace program flow.
        /// </summary>
        Verbose
    }
}

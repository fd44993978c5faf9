namespace Platform.Diagnostics
{
    using System;
    using System.Globalization;

    /// <summary>
    /// One entry of the platform log, as handed to each listener.
    /// </summary>
    internal sealed class LogEntry
    {
        public DateTimeOffset Time { get; set; }

        public DiagnosticLogLevel Level { get; set; }

        public string Category { get; set; }

        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:O} {1} {2}: {3}", this.Time, this.Level, this.Category, this.Message);
        }
    }
}

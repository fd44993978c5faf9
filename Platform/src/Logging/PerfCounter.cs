using System;
using System.Diagnostics;
using System.Globalization;

namespace Platform.Logging
{
    /// <summary>
    /// Times a block of work; with a logger, the time is logged as a performance entry when the
    /// counter is disposed.
    /// </summary>
    public sealed class PerfCounter : IDisposable
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private readonly ILoggingService logger;
        private readonly string name;

        public PerfCounter()
        {
        }

        public PerfCounter(ILoggingService logger, string name)
        {
            this.logger = logger;
            this.name = name;
        }

        public long GetElapsedMilliseconds
        {
            get { return this.stopwatch.ElapsedMilliseconds; }
        }

        public void Dispose()
        {
            this.stopwatch.Stop();
            if (this.logger != null)
            {
                this.logger.LogPerf(string.Format(CultureInfo.InvariantCulture, "{0} took {1} ms.", this.name, this.stopwatch.ElapsedMilliseconds));
            }
        }
    }
}

namespace Platform.Diagnostics
{
    /// <summary>
    /// Base log listener class to be implemented by listener for logging,
    /// listeners can be attached to flight recorder to log a message,
    /// ex. isolatedstorage can be a listener for the logger.
    /// </summary>
    internal abstract class LogListener
    {
        /// <summary>
        /// Writes the log entry to the log listener.
        /// </summary>
        /// <param name="logEntry">Log entry.</param>
        public abstract void Write(LogEntry logEntry);

        /// <summary>
        /// Flush and Stop do nothing by default; listeners override them when they buffer output.
        /// </summary>
        public virtual void Flush()
        {
        }
        public virtual void Stop()
        {
        }
    }

    /// <summary>
    /// Class representing a debug log listener for platform.
    /// </summary>
    internal class DebugLogListener : LogListener
    {
        /// <summary>
        /// Discards every entry.
        /// </summary>
        public override void Write(LogEntry logEntry)
        {
        }

    }
}

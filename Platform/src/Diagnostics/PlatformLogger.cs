/*
 * Keeps the process-wide list of listeners and the gate that decides which levels are written.
 * Categories ask IsEnabled, and Write then hands each entry to every listener under the list's
 * lock. Stop flushes and stops every listener and empties the list. Logging stays off until
 * EnableLogging is set to true.
 */
namespace Platform.Diagnostics
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The platform log: entries at or above the log level go to every listener while logging is
    /// enabled.
    /// </summary>
    internal static class PlatformLogger
    {
        private static readonly List<LogListener> listeners = new List<LogListener>();
        private static DiagnosticLogLevel logLevel = DiagnosticLogLevel.Info;

        public static bool EnableLogging { get; set; }

        public static void AddLogger(LogListener listener)
        {
            lock (listeners)
            {
                listeners.Add(listener);
            }
        }

        public static void SetLogLevel(DiagnosticLogLevel level)
        {
            logLevel = level;
        }

        internal static bool IsEnabled(DiagnosticLogLevel level)
        {
            // A level passes only while logging is enabled, when it isn't Off and its value is no
            // greater than the set level's. With the default Info, Info passes and any level with
            // a larger value doesn't.
            return EnableLogging && level != DiagnosticLogLevel.Off && level <= logLevel;
        }

        internal static void Write(LogEntry entry)
        {
            lock (listeners)
            {
                foreach (LogListener listener in listeners)
                {
                    listener.Write(entry);
                }
            }
        }

        public static void Stop()
        {
            lock (listeners)
            {
                foreach (LogListener listener in listeners)
                {
                    listener.Flush();
                    listener.Stop();
                }

                listeners.Clear();
            }
        }
    }
}

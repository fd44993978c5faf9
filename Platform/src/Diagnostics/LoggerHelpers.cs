/*
 * Sets up and adjusts platform logging through an isolated-storage listener. StartLogging attaches
 * the listener at Info level but leaves logging switched off; a later EnableLogging(true), or
 * SetNewLogValues with enableLogging set, turns it on, and the caller keeps the returned listener
 * to pass to SetNewLogValues.
 */
namespace Platform.Diagnostics
{
    internal static class LoggerHelpers
    {
        public static IsolatedStorageLogListener StartLogging(int maxLogSizePerFile)
        {
            IsolatedStorageLogListener isolatedStorageLogListener = new IsolatedStorageLogListener(maxLogSizePerFile);
            PlatformLogger.AddLogger(isolatedStorageLogListener);
            PlatformLogger.SetLogLevel(DiagnosticLogLevel.Info);
            LoggerHelpers.EnableLogging(false);
            return isolatedStorageLogListener;
        }

        public static void EnableLogging(bool enable)
        {
            PlatformLogger.EnableLogging = enable;
        }

        public static void StopLogging()
        {
            PlatformLogger.Stop();
        }

        public static void SetNewLogValues(IsolatedStorageLogListener isolatedStorageLogListener, int logLevel, int maxLogFileSize, bool enableLogging)
        {
            if (enableLogging)
            {
                PlatformLogger.EnableLogging = true;
                isolatedStorageLogListener.SetMaxLogFileSize(maxLogFileSize);
                PlatformLogger.SetLogLevel((DiagnosticLogLevel)logLevel);
            }
            else
            {
                // Disabling leaves the listener's size limit and the log level as they were.
                PlatformLogger.EnableLogging = false;
            }
        }
    }
}

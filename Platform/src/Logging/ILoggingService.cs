/*
 * Declares a logging contract with one message method per severity. Only LogException also takes
 * an Exception.
 */
using System;

namespace Platform.Logging
{
    public interface ILoggingService
    {
        void LogPerf(string message);

        void LogError(string message);

        void LogException(string message, Exception e);

        void LogCritical(string message);

        void LogWarning(string message);

        void LogInfo(string message);
    }
}

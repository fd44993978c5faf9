/*
 * Maps each of its methods to one platform log level and writes through a LogCategory named by the
 * given type's full name or by the given string. Its entries therefore pass the same level check
 * as any other category's.
 */
using System;
using Platform.Diagnostics;

namespace Platform.Logging
{
    /// <summary>
    /// The logging service the app's classes resolve: writes to the platform log under the
    /// class's (or given) name.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        private readonly LogCategory category;

        public LoggingService(Type type)
        {
            this.category = new LogCategory(type);
        }

        public LoggingService(string name)
        {
            this.category = new LogCategory(name);
        }

        public void LogPerf(string message)
        {
            this.category.Write(DiagnosticLogLevel.Performance, message);
        }

        public void LogError(string message)
        {
            this.category.Write(DiagnosticLogLevel.Error, message);
        }

        public void LogException(string message, Exception e)
        {
            // LogCategory takes the exception before the message, and it writes "message: "
            // followed by the exception's text.
            this.category.Write(DiagnosticLogLevel.Exception, e, message);
        }

        public void LogCritical(string message)
        {
            this.category.Write(DiagnosticLogLevel.Critical, message);
        }

        public void LogWarning(string message)
        {
            this.category.Write(DiagnosticLogLevel.Warning, message);
        }

        public void LogInfo(string message)
        {
            this.category.Write(DiagnosticLogLevel.Info, message);
        }
    }
}

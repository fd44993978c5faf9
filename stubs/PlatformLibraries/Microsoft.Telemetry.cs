// Stand-in for the Microsoft.Telemetry flight recorder (session, error, user-action, impression and
// search logging uploaded to a collector). Nothing is recorded or uploaded; impressions number the
// content added to them, as callers use that number to log views of it.
using System;
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace Microsoft.Telemetry
{
    /// <summary>
    /// Declares the flight recorder's enums, settings and service interface so that callers
    /// compile. Every FlightRecorder method has an empty body, apart from LogImpressionStart, which
    /// ignores its arguments and returns a new Impression on each call. RootFrame only stores what
    /// it is given. Each Impression counts its own AddContent calls from 1, ignoring every
    /// argument, so the second call on one impression returns 2 whatever content is passed.
    /// </summary>
    public enum LogLevel
    {
        Critical,
        DocumentedError,
        Error,
        High,
        Useful,
        Info,
        Light,
        Debug,
    }

    public enum RuntimeEnvironment
    {
        Windows,
        Server,
    }

    public enum UserActionMethod
    {
        Gesture,
    }

    public enum SearchMethod
    {
        Click,
    }

    public enum ContentWorth
    {
        None,
    }

    public enum CEIPStatus
    {
        Disabled,
        Enabled,
    }

    public interface IAppServices
    {
        CEIPStatus CEIP { get; }
        bool IsEmbargoed { get; }
        string GetMarket();
        void SaveLocalSettings();
        void SetLocalSetting(string name, object setting);
        bool TryGetLocalSetting(string name, out object setting);
    }

    public class FlightRecorderSettings
    {
        public string Publisher { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string PublisherGroup { get; set; }
        public string CollectorUri { get; set; }
        public string AppRelease { get; set; }
        public LogLevel MinLogLevel { get; set; }
        public TimeSpan UploadInterval { get; set; }
        public bool Compress { get; set; }
    }

    public class ContentViewProgress
    {
        public TimeSpan MediaDuration { get; set; }
    }

    public class Impression
    {
        int contentCount;

        public int AddContent(string sourceName, string partnerCode, string contentId, string type, DateTimeOffset? date, string uri, string slug,
            bool isSummary, ContentWorth worth, bool isAd, string adCampaign) => ++contentCount;

        public void LogContentView(LogLevel level, int k, Enum viewMechanism, ContentViewProgress progress)
        {
        }

        public void LogContentViewWithAttributes(LogLevel level, int k, Enum viewMechanism, ContentViewProgress progress, IDictionary<string, string> attributes)
        {
        }
    }

    public static class FlightRecorder
    {
        public static PhoneApplicationFrame RootFrame { get; set; }

        public static void Start(FlightRecorderSettings settings, object reserved, IAppServices appServices)
        {
        }

        public static void Stop()
        {
        }

        public static void UploadNow()
        {
        }

        public static void LogSessionStart(LogLevel level, string args)
        {
        }

        public static void LogSessionStartWithAttributes(LogLevel level, string args, IDictionary<string, string> attributes)
        {
        }

        public static void LogSessionExit(LogLevel level, string reason)
        {
        }

        public static void LogSessionResume(LogLevel level)
        {
        }

        public static void LogSessionSuspend(LogLevel level)
        {
        }

        public static void LogContentError(LogLevel level, string uri, string message, int httpCode, string exception)
        {
        }

        public static void LogContentError(LogLevel level, string uri, string message, int httpCode, string exception, TimeSpan latency)
        {
        }

        public static void LogCodeError(LogLevel level, RuntimeEnvironment environment, string message, string stackTrace)
        {
        }

        public static void LogCrash(LogLevel level, RuntimeEnvironment environment, string message, string stackTrace)
        {
        }

        public static void LogCrashWithAttributes(LogLevel level, RuntimeEnvironment environment, string message, string stackTrace, IDictionary<string, string> attributes)
        {
        }

        public static void LogException(LogLevel level, RuntimeEnvironment environment, bool handled, Exception exception)
        {
        }

        public static void LogException(LogLevel level, Exception exception)
        {
        }

        public static void LogUserAction(LogLevel level, string context, string element, string operation, UserActionMethod method, int k)
        {
        }

        public static void LogUserActionWithAttributes(LogLevel level, string context, string element, string operation, UserActionMethod method, int k, IDictionary<string, string> attributes)
        {
        }

        public static Impression LogImpressionStart(LogLevel level, string context, string type, string navigationMethod) => new Impression();

        public static void LogImpressionResume(LogLevel level, Impression impression)
        {
        }

        public static void LogImpressionExit(LogLevel level)
        {
        }

        public static void LogPreferencesAsDictionary(LogLevel level, IDictionary<string, string> preferences)
        {
        }

        public static void LogSysInfoAsDictionary(LogLevel level, string name, IDictionary<string, string> properties)
        {
        }

        public static void LogSearch(LogLevel level, string query, string form, SearchMethod method, bool success, int resultCount,
            bool a, bool b, bool c, string mainUri, string uri)
        {
        }

        public static void LogSearchWithAttributes(LogLevel level, string query, string form, SearchMethod method, bool success, int resultCount,
            bool a, bool b, bool c, string mainUri, string uri, IDictionary<string, string> attributes)
        {
        }
    }
}

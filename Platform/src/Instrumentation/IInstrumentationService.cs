/*
 * Declares the contract for recording usage telemetry: session start, exit, suspend and resume,
 * content and code errors, crashes, user actions, impressions, content views, preferences, system
 * properties and searches. It also declares Start, Stop and UploadNow controls and a settable CEIP
 * flag. The interface sets no call order, so any ordering, such as starting before logging, is
 * left to implementations. ImpressionViewMechanism lists how a content view happened, and Select
 * is the default in the LogContentView overloads.
 */
using System;
using System.Collections.Generic;
using Platform.DataServices;
using Microsoft.Telemetry;

namespace Platform.Instrumentation
{
    public interface IInstrumentationService
    {
        bool IsCeipEnabled { get; set; }

        void Start();

        void Stop();

        void UploadNow();

        void LogSessionStart(string args, Dictionary<string, string> attributes = null);

        void LogSessionExit(string reason);

        void LogSessionResume();

        void LogSessionSuspend();

        void LogContentError(string uri, string message, int httpCode, string exception, TimeSpan latency);

        void LogCodeError(string message, Exception e);

        void LogCrash(string message, Exception e, IDictionary<string, string> attributes = null);

        void LogException(Exception e);
        
        /// <summary>
        /// The element, operation and k parameters are optional. The two variants below differ only
        /// in attaching one key/value pair or a whole dictionary of attributes.
        /// </summary>
        void LogUserAction(string context, string element = null, string operation = null, int k = 0);

        void LogUserActionWithAttribute(string key, string value, string context, string element = null, string operation = null, int k = 0);

        void LogUserActionWithAttributes(Dictionary<string, string> attributes, string context, string element = null, string operation = null, int k = 0);

        /// <summary>
        /// When the caller omits navMethod, it is "Tap".
        /// </summary>
        void LogImpression(ImpressionView impression, string navMethod = "Tap");

        void LogImpressionExit();

        /// <summary>
        /// The meaning of the returned int is left to implementations.
        /// </summary>
        int AddContent(string sourceName, string partnerCode, string contentId, string type,
                DateTimeOffset? date, string uri, string slug,
                bool isSummary, string worth, bool isAd, string adCampaign);

        void LogContentView(string contentId, IDictionary<string, string> attributes=null);

        /// <summary>
        /// Unlike the overload above, this one takes no content id. Omitted arguments default to k
        /// = 0 and a null mediaDuration.
        /// </summary>
        void LogContentView(int k = 0, ImpressionViewMechanism viewMechanism = ImpressionViewMechanism.Select, TimeSpan? mediaDuration = null);

        void LogContentViewWithAttributes(IDictionary<string, string> attributes, int k = 0, ImpressionViewMechanism viewMechanism = ImpressionViewMechanism.Select, TimeSpan? mediaDuration = null);

        void LogPreferences(Dictionary<string, string> preferences);

        void LogSysInfo(string propertyKey, string propertyValue, string name = null);

        void LogSysInfo(IDictionary<string, string> properties, string name = null);

        void LogSearch(string query, int resultCount, Dictionary<string, string> attributes = null);
    }

    public enum ImpressionViewMechanism
    {
        Link,
        Scroll,
        Select,
        Static,
        Unknown
    }
}

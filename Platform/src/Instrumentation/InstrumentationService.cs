/*
 * Adapts the app's instrumentation calls onto the static FlightRecorder telemetry API. The
 * constructor builds recorder settings from the FlightRecorderSettings configuration and hands
 * over the root frame, and Start passes those settings with an AppServices instance. Most log
 * methods return at once unless IsCeipEnabled is true, and as an auto-property it starts false, so
 * nothing is logged until a caller enables it. Impressions are tracked per ImpressionView guid:
 * the first LogImpression for a guid starts a recorder impression and later ones resume it, and
 * the last one logged becomes the current impression that AddContent and the content-view methods
 * use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Phone.Controls;
using Platform.Configuration;
using Microsoft.Telemetry;

namespace Platform.Instrumentation
{
    public class InstrumentationService : Platform.Instrumentation.IInstrumentationService
    {
        private FlightRecorderSettings settings;
        /// <summary>
        /// Maps each ImpressionView guid to the recorder impression it started, so returning to a
        /// view resumes rather than restarts it.
        /// </summary>
        private Dictionary<Guid, Impression> impressions;
        /// <summary>
        /// Target for AddContent and content views; null until the first LogImpression, and
        /// LogImpressionExit does not clear it.
        /// </summary>
        private Impression currentImpression;

        public bool IsCeipEnabled
        {
            get;
            set;
        }

        private bool isCeipDisabled
        {
            get { return !this.IsCeipEnabled; }
        }

        public InstrumentationService(PhoneApplicationFrame rootFrame)
        {
            this.impressions = new System.Collections.Generic.Dictionary<System.Guid, Impression>();

            // This local name shadows the settings field; the values read here come from
            // configuration, not from the field.
            DictionaryConfigurationItem settings = ConfigurationManager.Custom.GetDictionary("FlightRecorderSettings");
            // UploadInterval is read as whole seconds, e.g. 300 gives five minutes; AppName and
            // AppVersion come from the app manifest rather than this dictionary.
            this.settings = new FlightRecorderSettings
            {
                Publisher = settings.GetString("Publisher", "ExamplePublisher"),
                AppName = ConfigurationManager.Manifest.BingAppId,
                AppVersion = AppPackageManifest.Version,
                PublisherGroup = settings.GetString("PublisherGroup"),
                CollectorUri = settings.GetString("CollectorUri"),

                AppRelease = settings.GetString("AppRelease"),
                MinLogLevel = LogLevel.Debug,
                UploadInterval = TimeSpan.FromSeconds(settings.GetInt32("UploadInterval")),
                Compress = true
            };

            // The frame is stored on the static recorder, which every instance shares.
            FlightRecorder.RootFrame = rootFrame;
        }

        public void Start()
        {
            // The AppServices passed here reports CEIP as enabled to the recorder, whatever
            // IsCeipEnabled is set to on this service.
            FlightRecorder.Start(this.settings, null, new Instrumentation.AppServices());
        }
        public void Stop()
        {
            FlightRecorder.Stop();
        }

        public void UploadNow()
        {
            FlightRecorder.UploadNow();
        }

        public void LogSessionStart(string args, Dictionary<string, string> attributes = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Without attributes the plain session-start call is used; with them, even an empty
            // dictionary, the attribute variant is used.
            if (attributes == null)
            {
                FlightRecorder.LogSessionStart(LogLevel.Useful, args);
            }
            else
            {
                FlightRecorder.LogSessionStartWithAttributes(LogLevel.Useful, args, attributes);
            }
        }

        public void LogSessionExit(string reason)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            FlightRecorder.LogSessionExit(LogLevel.Useful, reason);
        }

        public void LogSessionResume()
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            FlightRecorder.LogSessionResume(LogLevel.Useful);
        }

        public void LogSessionSuspend()
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            FlightRecorder.LogSessionSuspend(LogLevel.Useful);
        }

        public void LogContentError(string uri, string message, int httpCode, string exception, TimeSpan latency)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            FlightRecorder.LogContentError(LogLevel.DocumentedError, uri, message, httpCode, exception, latency);
        }

        public void LogCodeError(string message, Exception e)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Message and exception text are joined with no separator, e.g. Load failed plus
            // Timeout gives Load failedException Message:Timeout; a null exception adds no text
            // and an empty stack trace.
            FlightRecorder.LogCodeError(
                LogLevel.DocumentedError,
                RuntimeEnvironment.Server,
                (message ?? String.Empty) + ((e == null) ? String.Empty : "Exception Message:" + e.Message),
                (e == null || e.StackTrace == null) ? String.Empty : e.StackTrace.ToString());
        }

        public void LogCrash(string message, Exception e, IDictionary<string, string> attributes = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Builds the message and stack trace the same way as LogCodeError; null attributes
            // select the plain crash call.
            message = (message ?? String.Empty) + ((e == null) ? String.Empty : "Exception Message:" + e.Message);
            string stackTrace = (e == null || e.StackTrace == null) ? String.Empty : e.StackTrace.ToString();

            if (attributes == null)
            {
                FlightRecorder.LogCrash(LogLevel.DocumentedError, RuntimeEnvironment.Server, message, stackTrace);
            }
            else
            {
                FlightRecorder.LogCrashWithAttributes(LogLevel.DocumentedError, RuntimeEnvironment.Server, message, stackTrace, attributes);
            }
        }

        public void LogException(Exception e)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Passes the exception object itself rather than preformatted text.
            FlightRecorder.LogException(LogLevel.DocumentedError, RuntimeEnvironment.Server, false, e);
        }

        public void LogUserAction(string context, string element = null, string operation = null, int k = 0)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Every user action is recorded as a gesture, whatever the caller did.
            FlightRecorder.LogUserAction(LogLevel.Useful, context, element, operation, UserActionMethod.Gesture, k);
        }

        public void LogUserActionWithAttribute(string key, string value, string context, string element = null, string operation = null, int k = 0)
        {
            // The one-entry dictionary is built before the CEIP check in the callee, so a null key
            // makes Add throw even when CEIP is off.
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add(key, value);
            this.LogUserActionWithAttributes(attributes, context, element, operation, k);
        }

        public void LogUserActionWithAttributes(Dictionary<string, string> attributes, string context, string element = null, string operation = null, int k = 0)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            if (attributes == null)
            {
                // A null dictionary falls back to the attribute-free call.
                this.LogUserAction(context, element, operation, k);
            }
            else
            {
                FlightRecorder.LogUserActionWithAttributes(LogLevel.Useful, context, element, operation, UserActionMethod.Gesture, k, attributes);
            }
        }

        public void LogImpression(ImpressionView impression, string navMethod = "Tap")
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // If impression already exists, this means that this impression has been viewed atleast once,
            // so just resume it, else start a new one.
            if (this.impressions.ContainsKey(impression.Guid))
            {
                // Resuming uses the stored recorder impression, so the type, context and navMethod
                // given now are ignored for a revisited guid.
                FlightRecorder.LogImpressionResume(LogLevel.Useful, this.impressions[impression.Guid]);
            }
            else
            {
                this.impressions[impression.Guid] = FlightRecorder.LogImpressionStart(LogLevel.Useful, impression.Context, impression.Type, navMethod);
            }

            // Set on both paths, so the current impression is the one logged last.
            this.currentImpression = this.impressions[impression.Guid];
        }

        public void LogImpressionExit()
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            FlightRecorder.LogImpressionExit(LogLevel.Useful);
        }

        public int AddContent(string sourceName, string partnerCode, string contentId, string type, DateTimeOffset? date, string uri, string slug, bool isSummary, string worthVal, bool isAd, string adCampaign)
        {
            // Not gated by CEIP. Enum.TryParse returns false rather than throwing for an unknown
            // or empty name, leaving worth at the enum's default value; the catch applies only if
            // the parse throws.
            ContentWorth worth;
            try
            {
                Enum.TryParse(worthVal, out worth);
            }
            catch (ArgumentException)
            {
                worth = ContentWorth.None;
            }

            if (this.currentImpression != null)
            {
                // Returns the value the current impression gives for the added content, which
                // callers pass as k to the content-view methods; with no current impression the
                // result is 0.
                return this.currentImpression.AddContent(sourceName, partnerCode, contentId, type, date, uri, slug, isSummary, worth, isAd, adCampaign);
            }

            return 0;
        }

        public void LogContentView(string contentId, IDictionary<string, string> attributes = null)
        {
            // ExtractAttribute removes these three keys from the caller's dictionary, so they are
            // sent as content fields and not again as attributes, and the caller sees its
            // dictionary shrink.
            string contentType = ExtractAttribute(attributes, AttributesForContentView.ContentType.ToString());
            string sourceName = ExtractAttribute(attributes, AttributesForContentView.SourceName.ToString());
            string slug = ExtractAttribute(attributes, AttributesForContentView.Slug.ToString());

            // Runs even when CEIP is off, since AddContent has no gate; the view calls below
            // return early in that case.
            int k = this.AddContent(sourceName, string.Empty, contentId, contentType, DateTime.Now, string.Empty, slug, false, string.Empty, false, string.Empty);
            // Checked after extraction, e.g. a dictionary holding only ContentType and Slug is
            // empty by now and takes the plain path.
            if (attributes == null || attributes.Count == 0)
            {
                LogContentView(k, Platform.Instrumentation.ImpressionViewMechanism.Select, null);
            }
            else
            {
                LogContentViewWithAttributes(attributes, k, Platform.Instrumentation.ImpressionViewMechanism.Select, null);
            }
        }

        public void LogContentView(int k = 0, Platform.Instrumentation.ImpressionViewMechanism viewMechanism = Platform.Instrumentation.ImpressionViewMechanism.Select, TimeSpan? mediaDuration = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            ContentViewProgress progress = null;

            // Progress is sent only when a media duration is given; otherwise null is passed.
            if (mediaDuration != null)
            {
                progress = new ContentViewProgress();
                progress.MediaDuration = mediaDuration.Value;
            }

            // Without a current impression the view is dropped without any log entry.
            if (this.currentImpression != null)
            {
                currentImpression.LogContentView(LogLevel.Useful, k, viewMechanism, progress);
            }
        }

        public void LogContentViewWithAttributes(IDictionary<string, string> attributes, int k = 0, Platform.Instrumentation.ImpressionViewMechanism viewMechanism = Platform.Instrumentation.ImpressionViewMechanism.Select, TimeSpan? mediaDuration = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            ContentViewProgress progress = null;
            if (mediaDuration != null)
            {
                progress = new ContentViewProgress();
                progress.MediaDuration = mediaDuration.Value;
            }

            // Same rules as LogContentView: progress only with a duration, and nothing logged
            // without a current impression.
            if (this.currentImpression != null)
            {
                currentImpression.LogContentViewWithAttributes(LogLevel.Useful, k, viewMechanism, progress, attributes);
            }
        }

        public void LogPreferences(Dictionary<string, string> preferences)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Preferences go out at Debug level, below the Useful level used for session and
            // action events.
            FlightRecorder.LogPreferencesAsDictionary(LogLevel.Debug, preferences);
        }

        /// <summary>
        /// Log Sys info as Dictionary.
        /// </summary>
        public void LogSysInfo(string propertyKey, string propertyValue, string name = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // Wraps the single pair for the dictionary overload; a null key makes Add throw.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(propertyKey, propertyValue);
            this.LogSysInfo(dict, name);
        }

        /// <summary>
        /// Log Sys Info.
        /// </summary>
        public void LogSysInfo(IDictionary<string, string> properties, string name = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            // The name may be null; it is passed through unchanged.
            FlightRecorder.LogSysInfoAsDictionary(LogLevel.Debug, name, properties);
        }

        /// <summary>
        /// Gated by CEIP, like the other log methods. Success means at least one result.
        /// </summary>
        public void LogSearch(string query, int resultCount, Dictionary<string, string> attributes = null)
        {
            if (this.isCeipDisabled)
            {
                return;
            }

            string mainUri = string.Empty;
            string uri = string.Empty;
            bool success = resultCount > 0 ? true : false;

            // Null or empty attributes use the plain call; both variants report a click search
            // with empty URIs.
            if (attributes == null || attributes.Count == 0)
            {
                FlightRecorder.LogSearch(
                    LogLevel.Useful,
                    query,
                    string.Empty,
                    SearchMethod.Click,
                    success,
                    resultCount,
                    true,
                    false,
                    false,
                    mainUri,
                    uri);
            }
            else
            {
                FlightRecorder.LogSearchWithAttributes(
                    LogLevel.Useful,
                    query,
                    string.Empty,
                    SearchMethod.Click,
                    success,
                    resultCount,
                    true,
                    false,
                    false,
                    mainUri,
                    uri,
                    attributes);
            }
        }

        /// <summary>
        /// Removes the key from the dictionary it reads, so the caller's collection changes; a
        /// missing key or a null dictionary yields an empty string, which callers pass on
        /// unchanged.
        /// </summary>
        private string ExtractAttribute(IDictionary<string, string> attributes, string key)
        {
            if (attributes != null && attributes.ContainsKey(key))
            {
                string retVal = attributes[key];
                attributes.Remove(key);
                return retVal;
            }

            return string.Empty;
        }
    }
}

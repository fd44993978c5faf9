using System;

namespace Platform.Instrumentation
{
    /// <summary>
    /// Describes one page view for telemetry; the Guid keys the recorded impression.
    /// </summary>
    public class ImpressionView
    {
        /// <summary>
        /// Unique GUID for each impression view.
        /// </summary>
        public Guid Guid;

        /// <summary>
        /// Impression page type.
        /// </summary>
        public string Type;

        /// <summary>
        /// Impression Context (Navigation Uri absolute path).
        /// </summary>
        public string Context;

        /// <summary>
        /// Leaves Guid empty, so all impressions built this way share one key until UpdateGuid is
        /// called.
        /// </summary>
        public ImpressionView()
        {
        }

        public ImpressionView(string type, string context)
        {
            this.Guid = Guid.NewGuid();
            this.Type = type;
            this.Context = context;
        }

        /// <summary>
        /// New impression guid so that app does't consider back navigation as partial view for a new impression.
        /// </summary>
        public void UpdateGuid()
        {
            // A new Guid makes the next LogImpression start a fresh impression instead of resuming
            // the old one.
            this.Guid = Guid.NewGuid();
        }
    }
}

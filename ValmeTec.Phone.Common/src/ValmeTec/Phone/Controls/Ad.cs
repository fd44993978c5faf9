using System.Collections.Generic;

namespace ValmeTec.Phone.Controls
{
    /// <summary>
    /// Ad
    /// </summary>
    public class Ad
    {
        /// <summary>
        /// Gets or sets the ApplicationId
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the AdUnitId
        /// </summary>
        public string AdUnitId { get; set; }

        /// <summary>
        /// Gets or sets the CountryOrRegion
        /// </summary>
        public string CountryOrRegion { get; set; }

        /// <summary>
        /// Gets or sets the Position Id
        /// </summary>
        public string PositionId { get; set; }
        
        /// <summary>
        /// Gets or sets the Position
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the Height of the ad
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the Width of the ad
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the Type of the ad
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of Tags associated with the ad
        /// </summary>
        public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the Provider of the ad
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Gets or sets the StartFrequency of the ad
        /// </summary>
        public int StartFrequency { get; set; }

        /// <summary>
        /// Gets or sets the RepeatFrequency of the ad
        /// </summary>
        public int RepeatFrequency { get; set; }

        /// <summary>
        /// Gets or sets the Server of the ad
        /// </summary>
        public string Server { get; set; }
    }
}

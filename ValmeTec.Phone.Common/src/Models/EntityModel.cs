/*
 * Data class for an entity item whose attributes mark which properties the mocking code fills:
 * headline sentence, image links, a recent timestamp and a source word. The other properties get
 * no generated value.
 */
using System;
using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Phone.Common.Models
{
    public sealed class EntityModel
    {
        public string Context { get; set; }

        public EntityType Type { get; set; }

        [Sentence]
        public string Headline { get; set; }

        [Url]
        public string ImageLowRes { get; set; }

        [Url(true)]
        public string ImageHighRes { get; set; }

        /// <summary>
        /// The timestamp generator yields a DateTime, which this nullable property accepts.
        /// </summary>
        [Timestamp]
        public DateTime? UpdatedTimeUtc { get; set; }

        [Word]
        public string Source { get; set; }

        public bool IsExternalUrl { get; set; }

        public string ContentId { get; set; }

        public string CategoryId { get; set; }

        public string ExternalUrl { get; set; }

        public string SourceId { get; set; }

        public string Region { get; set; }

        public object Data { get; set; }
    }
}

/*
 * Data class for a hero item. Its attributes mark the headline, both image links, the update time
 * and the source for mocking, while focal points, anchor and size get no generated value.
 */
using ValmeTec.Phone.Common.Mock;
using System;
using ValmeTec.Client.Types.CommonJson;

namespace ValmeTec.Phone.Common.Models
{
    public sealed class HeroModel
    {
        [Sentence]
        public string Headline { get; set; }

        public string Type { get; set; }

        [Url]
        public string ImageLowRes { get; set; }

        public int? ImageLowResFocalPointX { get; set; }

        public int? ImageLowResFocalPointY { get; set; }

        [Url(true)]
        public string ImageHighRes { get; set; }

        public int? ImageHighResFocalPointX { get; set; }

        public int? ImageHighResFocalPointY { get; set; }

        public AnchorPoint Anchor { get; set; }

        /// <summary>
        /// Height and Width carry no attribute, so mocking gives them no generated size.
        /// </summary>
        public int Height { get; set; }

        public int Width { get; set; }

        [Timestamp]
        public DateTime? UpdatedTimeUtc { get; set; }

        [Word]
        public string Source { get; set; }

        public string ContentId { get; set; }
    }
}

/*
 * Plain settable types that a JSON reader fills with an article: an ArticleDisplayJson holds a
 * TitleData, a list of Block and a Metadata from the nested namespace. Each Block pairs a
 * BlockType with Attributes typed only as object, so code reading a block has to test the runtime
 * type of Attributes, such as ContentData or InlineImageData, before using it. ActionDescriptor in
 * the metadata carries its Attributes the same way. No property is checked or defaulted, so any of
 * them can be null.
 */
namespace ValmeTec.Client.Types.ArticleJson
{
    using System;
    using System.Collections.Generic;
    using ValmeTec.Client.Types.ArticleJson.ArticleMetadata;
    using ValmeTec.Client.Types.CommonJson;

    /// <summary>
    /// The kinds of block in an article's body.
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// No member has an explicit value, so ContentData is 0 and SlideshowData is 3; a new Block
        /// whose BlockType is never set reads as ContentData.
        /// </summary>
        ContentData,
        InlineImageData,
        VideoData,
        SlideshowData
    }

    /// <summary>
    /// An article as the article service gives it: title, body blocks and metadata.
    /// </summary>
    public class ArticleDisplayJson
    {
        public TitleData Title { get; set; }
        public List<Block> Blocks { get; set; }
        public Metadata Metadata { get; set; }
    }

    public class TitleData
    {
        public string Headline { get; set; }
        public string Author { get; set; }
        public PublisherData Publisher { get; set; }
        public DateData Date { get; set; }
        public Block TitleImage { get; set; }
    }

    public class PublisherData
    {
        public string Name { get; set; }
        public ImageView Image { get; set; }
    }

    /// <summary>
    /// A date as a Windows file time (UTC).
    /// </summary>
    public class DateData
    {
        public long UtcTime { get; set; }
    }

    /// <summary>
    /// A block: its kind and its attributes, typed by their "__type".
    /// </summary>
    public class Block
    {
        public BlockType BlockType { get; set; }
        /// <summary>
        /// Held as object, so the JSON reader's type information alone decides which class this is;
        /// BlockType is a separate field, and the two are not checked against each other here.
        /// </summary>
        public object Attributes { get; set; }
    }

    public class TitleImageData
    {
        public ImageDescriptorView Image { get; set; }
    }

    public class ContentData
    {
        public string Content { get; set; }
    }

    public class InlineImageData
    {
        public ImageDescriptorView Image { get; set; }
    }

    public class InlineVideoData
    {
        public VideoDescriptor Video { get; set; }
    }

    public class VideoDescriptor
    {
        public Uri PosterUrl { get; set; }
        /// <summary>
        /// Nullable, so a video without a size reads as null rather than 0.
        /// </summary>
        public int? Height { get; set; }
        public int? Width { get; set; }
        public string Attribution { get; set; }
        public string VideoSource { get; set; }
    }

    public class SlideshowData
    {
        public Uri Uri { get; set; }
        public ImageDescriptorView Image { get; set; }
    }
}

namespace ValmeTec.Client.Types.ArticleJson.ArticleMetadata
{
    using System;
    using System.Collections.Generic;
    using ValmeTec.Client.Types.CommonJson;

    /// <summary>
    /// An article's actions and its partner's ad units.
    /// </summary>
    public class Metadata
    {
        public IList<ActionDescriptor> ActionDescriptors { get; set; }
        public PartnerAdInformation PartnerAdInformation { get; set; }
    }

    public class ActionDescriptor
    {
        public ImageView Icon { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Also held as object; a reader tests its runtime type, for example against
        /// LaunchUriActionAttributes, before reading an address from it.
        /// </summary>
        public object Attributes { get; set; }
    }

    public class LaunchUriActionAttributes
    {
        public Uri Uri { get; set; }
    }

    public class PartnerAdInformation
    {
        /// <summary>
        /// Ad units nest two lists deep: each PartnerAds entry here holds its own list of AdUnit.
        /// </summary>
        public IList<PartnerAds> PartnerAds { get; set; }
    }

    public class PartnerAds
    {
        public IList<AdUnit> AdUnits { get; set; }
    }
}

namespace ValmeTec.Client.Types.CommonJson
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// The named sizes an image set offers.
    /// </summary>
    public enum ImageTypeView
    {
        Original,
        Screen,
        Default,
        HeroComponentRectangle,
        Thumbnail
    }

    /// <summary>
    /// Where a hero picture is anchored when it is cropped.
    /// </summary>
    public enum AnchorPoint
    {
        Center,
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// One image of a set: its size name, address, size and optional focal point.
    /// </summary>
    public class ImageView
    {
        public ImageView(ImageTypeView name, Uri url, int width, int height, int? focalPointX, int? focalPointY)
        {
            Name = name;
            Url = url;
            Width = width;
            Height = height;
            FocalPointX = focalPointX;
            FocalPointY = focalPointY;
        }

        public ImageTypeView Name { get; private set; }
        public Uri Url { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int? FocalPointX { get; private set; }
        public int? FocalPointY { get; private set; }
    }

    /// <summary>
    /// A picture in the sizes the server offers, with its caption and attribution.
    /// </summary>
    public class ImageDescriptorView
    {
        public ImageDescriptorView(Uri url, int width, int height, string attribution, string altText, ImageView[] images)
            : this(url, width, height, attribution, altText, null, images)
        {
        }

        [JsonConstructor]
        public ImageDescriptorView(Uri url, int width, int height, string attribution, string altText, string caption, ImageView[] images)
        {
            Attribution = attribution;
            AltText = altText;
            Caption = caption;
            Images = images;
        }

        public string Attribution { get; private set; }
        public string AltText { get; private set; }
        public string Caption { get; private set; }
        public ImageView[] Images { get; private set; }
    }

    /// <summary>
    /// The ads feed: ad units for the article reader, for clusters and for videos.
    /// </summary>
    public class AdsData
    {
        public IList<AdUnit> ArticleReaderAds { get; set; }
        public IList<ClusterAd> ClusterAds { get; set; }
        public IList<VideoAd> VideoAds { get; set; }
    }

    public class AdUnit
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public IDictionary<string, string> AdTags { get; set; }
    }

    public class ClusterAd
    {
        public AdUnit AdUnit { get; set; }
        public string AdClusterId { get; set; }
        public int? AdClusterPosition { get; set; }
    }

    public class VideoAd
    {
        public AdUnit AdUnit { get; set; }
        public string AdProvider { get; set; }
        public int? AdStartFrequency { get; set; }
        public int? AdRepeatFrequency { get; set; }
        public string AdServer { get; set; }
    }
}

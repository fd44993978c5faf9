namespace ValmeTec.Phone.Controls
{
    using System.Collections.Generic;

    /// <summary>
    /// One slide: its picture in two sizes and its captions.
    /// </summary>
    public class Slide
    {
        public string ArticleContentId { get; set; }
        public string CaptionTitle { get; set; }
        public string CaptionText { get; set; }
        public string CaptionSource { get; set; }
        public string SlideshowMainTitle { get; set; }
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }
        public string ImageSource { get; set; }
        public string ImageThumbnailSource { get; set; }
    }

    /// <summary>
    /// A slideshow's slides and what is logged about it.
    /// </summary>
    public class SlideshowInfo
    {
        public List<Slide> Slides { get; set; }
        public string Title { get; set; }
        public string Partner { get; set; }
        public string Publisher { get; set; }
        public int TotalSlides { get; set; }
    }

    /// <summary>
    /// A video's file and what is logged about it.
    /// </summary>
    public class VideoInfo
    {
        public string Title { get; set; }
        public string Partner { get; set; }
        public string Publisher { get; set; }
        public string Category { get; set; }
        public string VideoSourceUrl { get; set; }
        public int DurationInSeconds { get; set; }
    }
}

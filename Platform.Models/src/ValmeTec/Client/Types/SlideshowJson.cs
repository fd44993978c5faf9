/*
 * Settable data types for a slideshow: a SlideshowDataView holds a title, a publisher and a list
 * of SlideDataView, each with text fields and one SlideshowImageDataView; that class keeps Height
 * and Width as plain ints, so a missing size reads as 0.
 */
namespace ValmeTec.Client.Types.SlideshowJson
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A slideshow as the slideshow service gives it.
    /// </summary>
    public class SlideshowDataView
    {
        public string Title { get; set; }
        public string Publisher { get; set; }
        public IList<SlideDataView> Slides { get; set; }
    }

    public class SlideDataView
    {
        public string UniqueIdentifier { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Attribution { get; set; }
        public SlideshowImageDataView Image { get; set; }
    }

    public class SlideshowImageDataView
    {
        public Uri Url { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }
}

/*
 * Fetches a slideshow by content id, deserializes the JSON, and converts it into a SlideshowInfo
 * with one Slide per entry. Both constructors apply the market override to the NetworkInfo.
 * GetSlidesAsync sets the slideshowId URL parameter before each request. GetSlides is public and
 * static, and it logs a telemetry event on each conversion.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using ValmeTec.Client.Types.SlideshowJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Platform;
using Platform.Utilities;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class SlideshowProvider : NetworkProvider, ISlideshowProvider
    {
        public SlideshowProvider(string market = null)
            : base(new NetworkInfo("MarketBedrockSlideshows"))
        {
            // The NetworkInfo built for the base constructor is read back through the inherited
            // info field so the market can be set on it.
            var networkInfo = this.info;
            GlobalizationUtils.SetMarketToNetworkInfo(networkInfo, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public SlideshowProvider(NetworkInfo info, string market = null)
            : base(info)
        {
            var networkInfo = info;
            GlobalizationUtils.SetMarketToNetworkInfo(networkInfo, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public async Task<SlideshowInfo> GetSlidesAsync(string contentId, NetworkOptions networkOptions)
        {
            // The id is written into the shared URL parameters, so each call replaces the previous
            // value.
            this.info.UrlParams["slideshowId"] = contentId;
            var response = await GetNetworkResponse(networkOptions);

            // Null when DataObject is not a SlideshowInfo.
            return response.DataObject as SlideshowInfo;
        }

        protected override object ParseResponseString(string data)
        {
            SlideshowDataView brSlides = JsonNet.Deserialize<SlideshowDataView>(data);
            return GetSlides(brSlides);
        }

        public static SlideshowInfo GetSlides(SlideshowDataView brSlides)
        {
            var slideshowInfo = new SlideshowInfo()
            {
                Slides = ConvertSlides(brSlides),
                Title = brSlides.Title,
                Partner = brSlides.Publisher,
                Publisher = brSlides.Publisher,
                TotalSlides = brSlides.Slides.Count
            };
            
            // log telemetry
            SlideshowUtils.InstrumentationSlideshowOpened(slideshowInfo);
            
            return slideshowInfo;
        }

        private static List<Slide> ConvertSlides(SlideshowDataView brSlides)
        {
            var slides = new List<Slide>();
            // Pre-incremented in the caption, so numbering is 1-based: with 5 slides, the first
            // caption is formatted with 1 and 5 and that slide's title.
            int slideCount = 0;
            foreach (var brSlide in brSlides.Slides)
            {
                var slide = new Slide
                {
                    ArticleContentId = BedrockUtils.GetContentId(brSlide.UniqueIdentifier, EntityType.Article),
                    CaptionTitle = string.Format(CultureInfo.InvariantCulture, CommonResources.SlideshowCaptionTitle, ++slideCount, brSlides.Slides.Count, brSlide.Title),
                    CaptionText = brSlide.Description,
                    CaptionSource = SlideshowUtils.GetFormattedSlideshowSource(brSlide.Attribution),
                };

                // Slides without an image keep their image fields unset.
                if (brSlide.Image != null)
                {
                    TransformImage(brSlide.Image, slide);
                }

                // For Title
                slide.SlideshowMainTitle = brSlides.Title;

                slides.Add(slide);
            }

            return slides;
        }

        private static void TransformImage(SlideshowImageDataView image, Slide slide)
        {
            if (image != null)
            {
                // Passes the absolute URL and dimensions to TransformSlide, which fills the image
                // data on the slide.
                SlideshowUtils.TransformSlide(image.Url.AbsoluteUri, image.Height, image.Width, slide);
            }
        }
    }
}

/*
 * Loads an article by content id and turns its title image and inline images into a numbered
 * slideshow. GetSlidesAsync sets the article id URL parameter, requests the response and reads a
 * SlideshowInfo from its DataObject. ParseResponseString is the override that deserializes the
 * article with a Bedrock type converter and passes it to GetSlides. GetSlides collects the slides,
 * uses empty strings when the headline or publisher name is missing, and reports the slideshow as
 * opened before returning it. Both constructors apply a market override to the network info only
 * when that override is not blank.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Client.Types.ArticleJson;
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Platform;
using Platform.Utilities;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class ArticleSlideshowProvider : NetworkProvider, ISlideshowProvider
    {
        public ArticleSlideshowProvider(string market = null)
            : base(new NetworkInfo("MarketBedrockArticles2"))
        {
            // In Bedrock we need to load from different URI when we want to support multiple markets,
            // in which case we need to override the market
            string CMSMarketFromURI = GlobalizationUtils.GetCMSMarketOverride(market);
            // A null or blank override leaves the market already set in the info unchanged.
            if (!string.IsNullOrWhiteSpace(CMSMarketFromURI))
            {
                GlobalizationUtils.SetMarketToNetworkInfo(info, CMSMarketFromURI);
            }
        }

        /// <summary>
        /// Same as the other constructor, but the override goes into the caller's info object.
        /// </summary>
        public ArticleSlideshowProvider(NetworkInfo info, string market = null) : base(info)
        {
            // In Bedrock we need to load from different URI when we want to support multiple markets,
            // in which case we need to override the market
            string CMSMarketFromURI = GlobalizationUtils.GetCMSMarketOverride(market);
            if (!string.IsNullOrWhiteSpace(CMSMarketFromURI))
            {
                GlobalizationUtils.SetMarketToNetworkInfo(info, CMSMarketFromURI);
            }
        }

        public async Task<SlideshowInfo> GetSlidesAsync(string contentId, NetworkOptions networkOptions)
        {
            // The content id gets a "0/" prefix: id "abc" is sent as "0/abc".
            this.info.UrlParams["articleId"] = "0/" + contentId;
            
            ResponseData response = await GetNetworkResponse(networkOptions);
            
            // Gives null when the parsed object is not a SlideshowInfo.
            SlideshowInfo slideshowInfo = response.DataObject as SlideshowInfo;
            return slideshowInfo;
        }

        protected override object ParseResponseString(string data)
        {
            ArticleDisplayJson article = JsonNet.Deserialize<ArticleDisplayJson>(data, JsonNet.CreateSettingsFromConverter(new BedrockDataPropertyBasedTypeConverter()));
            return GetSlides(article);
        }

        public static SlideshowInfo GetSlides(ArticleDisplayJson brArticle)
        {
            List<Slide> slides = ConvertSlides(brArticle);
            
            string title = string.Empty;
            string publisher = string.Empty;
            
            if (brArticle.Title.Headline != null)
            {
                title = brArticle.Title.Headline;
            }

            if (brArticle.Title.Publisher != null && brArticle.Title.Publisher.Name != null)
            {
                publisher = brArticle.Title.Publisher.Name;
            }

            // The publisher name fills both Partner and Publisher. TotalSlides equals the slide
            // count, which matches the totals in the captions.
            SlideshowInfo slideshowInfo = new SlideshowInfo { Slides = slides, Title = title, Partner = publisher, Publisher = publisher, TotalSlides = slides.Count };

            // Notify the backend that we downloaded this slideshow for analytics
            SlideshowUtils.InstrumentationSlideshowOpened(slideshowInfo);
            return slideshowInfo;
        }

        /// <summary>
        /// Slide order is the title image first, then inline images in block order. Only blocks of
        /// the inline image type whose attributes are InlineImageData and hold an image become
        /// slides.
        /// </summary>
        private static List<Slide> ConvertSlides(ArticleDisplayJson brArticle)
        {
            List<Slide> slides = new List<Slide>();
            
            // Add the Title image
            if (brArticle.Title.TitleImage != null && brArticle.Title.TitleImage.Attributes != null)
            {
                TitleImageData image = brArticle.Title.TitleImage.Attributes as TitleImageData;
                if (image != null && image.Image != null)
                {
                    Slide slide = CreateSlide(image.Image);
                    slides.Add(slide);
                }
            }
            
            // Add the inline images
            if (brArticle.Blocks.Count > 0)
            {
                List<Block> blocks = brArticle.Blocks;
                blocks.ForEach(delegate(Block block)
                {
                    if (block != null && block.Attributes != null && block.BlockType == ValmeTec.Client.Types.ArticleJson.BlockType.InlineImageData)
                    {
                        InlineImageData inline = block.Attributes as InlineImageData;
                        if (inline != null && inline.Image != null)
                        {
                            Slide slide = CreateSlide(inline.Image);
                            slides.Add(slide);
                        }
                    }
                });
            }
            
            // Counter for the 1-based slide numbers written into the captions.
            int currSlide = 0, totalSlides = slides.Count;
            string mainTitle = string.Empty;
            
            if (brArticle.Title != null && brArticle.Title.Headline != null)
            {
                mainTitle = brArticle.Title.Headline;
            }

            foreach (Slide slide in slides)
            {
                slide.SlideshowMainTitle = mainTitle;
                // The pre-increment numbers slides from 1. With three slides, the caption format
                // gets (1, 3), (2, 3) and (3, 3), each followed by an empty string argument.
                slide.CaptionTitle = string.Format(CultureInfo.InvariantCulture, CommonResources.SlideshowCaptionTitle, ++currSlide, totalSlides, string.Empty);
            }

            return slides;
        }

        /// <summary>
        /// Caption text comes from the image, and the caption source is the attribution formatted
        /// for slideshows. The image data is applied to the slide after it is created.
        /// </summary>
        private static Slide CreateSlide(ImageDescriptorView image)
        {
            var slide = new Slide
            {
                CaptionText = image.Caption,
                CaptionSource = SlideshowUtils.GetFormattedSlideshowSource(image.Attribution),
            };
            TransformImage(image, slide);
            return slide;
        }

        private static void TransformImage(ImageDescriptorView images, Slide slide)
        {
            // Takes the first screen-sized image that has a URL. If there is none, the slide gets
            // no image data here.
            ImageView screenImg = images.Images.FirstOrDefault(
                img => img.Name == ImageTypeView.Screen && img.Url != null);

            if (screenImg != null)
            {
                // Passes the absolute URI along with the image height and width.
                SlideshowUtils.TransformSlide(screenImg.Url.AbsoluteUri, screenImg.Height, screenImg.Width, slide);
            }
        }
    }
}

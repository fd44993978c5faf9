using System;
using System.Linq;
using Platform.Utilities;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Xunit;

namespace PhoneTests
{
    /// <summary>Articles and slideshows: the article service's blocks, typed by their "__type", made into reader blocks and slides.</summary>
    public class ArticleTests
    {
        /// <summary>
        /// Resolves the provider for the en-us market and blocks on its task. A1 and A2 are
        /// articles of the content server's test data.
        /// </summary>
        static Article GetArticle(string id) => CommonApp.Container.Resolve<IArticleProvider, string>("en-us").GetArticle(id).Result;

        /// <summary>An article read from the article service's JSON: a title image of one size (its name, width and height), then the blocks.</summary>
        static Article ReadArticle(string imageSize, int width, int height, params string[] blocks) => ArticleProvider.ConvertDataToArticle(
            JsonNet.Deserialize<ValmeTec.Client.Types.ArticleJson.ArticleDisplayJson>(
                "{\"title\": {\"headline\": \"Late goal\", \"titleImage\": {\"attributes\": {\"__type\": \"TitleImageData:#ValmeTec.Client.Types.ArticleJson\", \"image\": {\"caption\": \"The keeper\", \"images\": " +
                $"[{{\"name\": \"{imageSize}\", \"url\": \"http://test/keeper.jpg\", \"width\": {width}, \"height\": {height}}}]}}}}}}}}, \"blocks\": [{string.Join(", ", blocks)}]}}",
                JsonNet.CreateSettingsFromConverter(new BedrockDataPropertyBasedTypeConverter())), "en-us", true, "T1", null);

        /// <summary>
        /// A lone body block. The tests place a title image around it to see where the focus image
        /// lands.
        /// </summary>
        const string OnlyBody = "{\"blockType\": \"ContentData\", \"attributes\": {\"__type\": \"ContentData:#ValmeTec.Client.Types.ArticleJson\", \"content\": \"<p>Only half.</p>\"}}";

        [Fact]
        public void ArticleReaderGetsTheBlocksOfTheArticle()
        {
            Article article = GetArticle("A1");

            // The indexes used below depend on this order: 4 is the second author, 5 the body, 6
            // the inline image, 9 the ad and 10 more from source.
            Assert.Equal(new[] { BlockType.PartnerLogo, BlockType.FocusImage, BlockType.Headline, BlockType.Author, BlockType.Author, BlockType.Body,
                BlockType.InlineImage, BlockType.InlineVideo, BlockType.InlineSlideshow, BlockType.InlineAd, BlockType.MoreFromSource, BlockType.BlankBlock },
                article.Select(block => block.BlockType));
            Assert.Equal("Talks resume & hopes rise", article.Metadata.HeadlineSlug);
            Assert.Equal("Test Wire", article.Metadata.SourceName);
            Assert.StartsWith("Test Wire", ((Author)article[4]).Content);
            // This long date depends on the en-US culture that CommonApp sets before the app
            // starts.
            Assert.EndsWith("Sunday, December 13, 2026", ((Author)article[4]).Content);
            // Links to articles become reader pages; extra breaks and white space go.
            Assert.Equal("<p>Delegates met again.<br/>See <a href=\"/ValmeTec.Phone.Pages;component/Views/ArticleReader.xaml?contentId=A2&categoryId=&sourceId=&mkt=en-us\">the final</a>.</p>",
                ((Body)article[5]).Content);
            Assert.Equal(TestPhone.Url("/images/large.jpg"), ((InlineImage)article[6]).Url);
            Assert.Equal("unit-1", ((InlineAd)article[9]).Ad.AdUnitId);
            Assert.Equal("world", ((InlineAd)article[9]).Ad.Tags["section"]);
            Assert.Equal("More from Test Wire", ((MoreFromSource)article[10]).Caption);
        }

        [Fact]
        public void ImagesOpenTheArticleSlideshowAtTheirPlace()
        {
            Article article = GetArticle("A1");

            ((FocusImage)article[1]).Command.Execute(null);
            // The page is read between the two commands, since the second navigation replaces it.
            string first = CommonApp.CurrentPage;
            ((InlineImage)article[6]).Command.Execute(null);

            // The focus image is slide 0, so the inline image after it opens at slide 1.
            Assert.Equal("/ValmeTec.Phone.Pages;component/Views/Slideshow.xaml?contentId=A1&context=article&startIdx=0&mkt=en-us", first);
            Assert.EndsWith("startIdx=1&mkt=en-us", CommonApp.CurrentPage);
        }

        [Fact]
        public void PortraitTitleImageFollowsTheFirstBody()
        {
            Article article = GetArticle("A2");

            // A portrait title image goes after the first body instead of before the headline.
            Assert.Equal(new[] { BlockType.Headline, BlockType.Body, BlockType.FocusImage, BlockType.Body, BlockType.InlineAd, BlockType.BlankBlock }, article.Select(block => block.BlockType));
            Assert.Equal("The keeper", ((FocusImage)article[2]).Caption);
            // Without ad units of its own, the article gets the next article ad of the ads feed.
            Assert.Equal("article-1", ((InlineAd)article[4]).Ad.AdUnitId);
        }

        [Fact]
        public void PortraitTitleImageFollowsABodyThatIsTheLastBlock()
        {
            // 400 by 600 is taller than wide, which makes this title image portrait.
            Article article = ReadArticle("Original", 400, 600, OnlyBody);

            Assert.Equal(new[] { BlockType.Headline, BlockType.Body, BlockType.FocusImage }, article.Select(block => block.BlockType).Take(3));
            Assert.Equal("The keeper", ((FocusImage)article[2]).Caption);
        }

        [Fact]
        public void TitleImageWithoutItsOriginalSizeLeavesTheRestOfTheArticle()
        {
            // Only the image named Original gives a focus image. A Screen image alone gives none,
            // yet the headline and body still come.
            Article article = ReadArticle("Screen", 800, 450, OnlyBody);

            Assert.Equal(new[] { BlockType.Headline, BlockType.Body }, article.Select(block => block.BlockType).Take(2));
        }

        [Fact]
        public void BlockWithoutAttributesIsSkipped()
        {
            // 800 by 450 is landscape, so the focus image leads. The block with null attributes
            // adds nothing.
            Article article = ReadArticle("Original", 800, 450, "{\"blockType\": \"InlineImageData\", \"attributes\": null}", OnlyBody);

            Assert.Equal(new[] { BlockType.FocusImage, BlockType.Headline, BlockType.Body }, article.Select(block => block.BlockType).Take(3));
        }

        [Fact]
        public void ArticleSlideshowShowsTheTitleAndInlineImages()
        {
            // Resolved by name. This is a different provider from the one the S1 slideshow uses
            // below, though both take a market.
            SlideshowInfo slideshow = CommonApp.Container.ResolveNamed<ISlideshowProvider, string>("ArticleSlideShow", "en-us").GetSlidesAsync("A1", ValmeTec.Phone.Common.Utils.NetworkOptions.None).Result;

            Assert.Equal(2, slideshow.TotalSlides);
            // The counter is followed by a space and the slide's title, which is empty here.
            Assert.Equal(new[] { "1 of 2 ", "2 of 2 " }, slideshow.Slides.Select(slide => slide.CaptionTitle));
            Assert.Equal(TestPhone.Url("/images/widescreen.jpg"), slideshow.Slides[0].ImageSource);
            Assert.Equal("Source: Test pictures", slideshow.Slides[0].CaptionSource);
            // A large screen image is asked for in the slideshow's sizes (at most 768 and 222).
            Assert.Equal(TestPhone.Url("/images/large_w768_h576_m7.jpg"), slideshow.Slides[1].ImageSource);
            Assert.Equal(TestPhone.Url("/images/large_w222_h166_m7.jpg"), slideshow.Slides[1].ImageThumbnailSource);
            // Here the headline is HTML-encoded, while the article's HeadlineSlug keeps a plain &.
            Assert.Equal("Talks resume &amp; hopes rise", slideshow.Title);
        }

        [Fact]
        public void SlideshowGetsItsSlidesWithCaptions()
        {
            SlideshowInfo slideshow = CommonApp.Container.Resolve<ISlideshowProvider, string>("en-us").GetSlidesAsync("S1", ValmeTec.Phone.Common.Utils.NetworkOptions.None).Result;

            Assert.Equal("Harbour in pictures", slideshow.Title);
            Assert.Equal("Photo Desk", slideshow.Publisher);
            Assert.Equal(new[] { "1 of 2 Dawn", "2 of 2 Dusk" }, slideshow.Slides.Select(slide => slide.CaptionTitle));
            // A slide with no linked article gets an empty id, not null.
            Assert.Equal(new[] { "A1", "" }, slideshow.Slides.Select(slide => slide.ArticleContentId));
            Assert.Equal(new[] { "Source: Photo Desk", "\u00a9 Photo Desk" }, slideshow.Slides.Select(slide => slide.CaptionSource));
            Assert.Equal(TestPhone.Url("/images/harbour_w768_h512_m7.jpg"), slideshow.Slides[0].ImageSource);
            // The second slide has no ImageSource, yet its captions are still given.
            Assert.Null(slideshow.Slides[1].ImageSource);
        }
    }
}

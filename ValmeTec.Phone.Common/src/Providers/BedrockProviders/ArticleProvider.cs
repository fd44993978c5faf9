/*
 * Fetches an article by id from a network endpoint and turns the deserialized JSON into an
 * Article, which is an ordered list of display blocks: a partner logo, a title image, a headline,
 * author, publisher and date lines, body HTML, inline images, videos, slideshow thumbnails, an
 * optional ad, an optional "more from source" link and a trailing blank block. GetArticle writes
 * "0/" plus the id into the shared info.UrlParams before requesting. ParseResponseString reads
 * that value back, strips the prefix and passes it, along with the market, disableActions and
 * source given to the constructor, to the static ConvertDataToArticle. Body HTML links are
 * rewritten into in-app page URLs. Each image that opens the article slideshow gets a running
 * index, so the index follows the order in which the images are shown.
 */
namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    using ValmeTec.Client.Types.ArticleJson;
    using ValmeTec.Client.Types.ArticleJson.ArticleMetadata;
    using ValmeTec.Client.Types.CommonJson;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;
    using Newtonsoft.Json;
    using Platform;
    using Platform.Configuration;
    using Platform.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Provider for article
    /// </summary>
    public sealed class ArticleProvider : NetworkProvider, IArticleProvider
    {
        #region Private Fields...................................

        /// <summary>
        /// Both services are resolved once, when the type is initialized, and are shared by every
        /// instance. The RelayCommands built below capture them, so taps go through these same
        /// instances.
        /// </summary>
        private static ILauncherService LauncherService = ApplicationService.Container.Resolve<ILauncherService>();
        private static INavigationService NavigationService = ApplicationService.Container.Resolve<INavigationService>();

        /// <summary>
        /// Regex to match content id from the string
        /// </summary>
        private static Regex ContentIdRegex = new Regex("href=\"(bing[^\"]*)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Extra line break regex.
        /// </summary>
        private static Regex ExtraLineBreakRegex = new Regex(@"(<\s*br[^>]*>\s*)+", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Extra space regex.
        /// </summary>
        private static Regex ExtraSpaceRegex = new Regex(@"[ \t]+", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Regex to matach sourceid=BingCOM from urls in related pano panel
        /// </summary>
        private static Regex SourceIdRegex = new Regex(".*sourceid=([^&]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);




        /// <summary>
        /// regex for checking the End of the Body
        /// </summary>
        private static Regex MoreRegex = new Regex(".*More<", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// region if the content is specific to one
        /// </summary>
        private string region;

        /// <summary>
        /// if this is true do not add actions (i.e. related more from source (Pano SERP), 
        /// gifts, comments, etc...) called from Pano network calls to avoid 
        /// recursion and to improve load performance
        /// </summary>
        private bool disableActions;

        //Market or Language information will be unused if the article is fetched via TopStories. 
        //Not basing the ArticleProvider just on ids as TopStories has multipage response - a
        //case for following revision. As a mitigation right now we restrict info.QueryService.Query
        //to Bedrock endpoint only.
        private string mkt;

        /// <summary>
        /// Passed unchanged to the ad service's ChooseAd when an ad is picked for this article.
        /// </summary>
        private string source;

        #endregion Private Fields

        #region Constructors......................................
        /// <summary>
        /// Constructor 1
        /// </summary>
        /// <param name="market">Market</param>
        public ArticleProvider(string market = null, bool disableActions = false, string source= null)
            : base(new NetworkInfo("MarketBedrockArticles2"))
        {
            // The market is stored unchanged as the region. It is used in slideshow and
            // linked-page URLs, while the CMS market override derived from it is written into the
            // network info.
            this.region = market;
            this.disableActions = disableActions;
            this.source = source;
            // This is called after the fields are set. Unlike constructor 2, it applies the
            // override to the base class's own info.
            GlobalizationUtils.SetMarketToNetworkInfo(this.info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="info">Network info</param>
        /// <param name="market">Market</param>
        public ArticleProvider(NetworkInfo info, string market = null)
            : base(info)
        {
            // This constructor leaves disableActions false and source null, their default values,
            // so actions are built and the ad is chosen with no source.
            this.region = market;
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        #endregion Constructors
        #region IArticleProvider Members
        /// <summary>
        /// Get the article
        /// </summary>
        /// <param name="id">Article Id</param>
        /// <param name="networkOptions">The network options</param>
        /// <returns>Article</returns>
        public async Task<Article> GetArticle(string id, NetworkOptions networkOptions = NetworkOptions.None)
        {
            // The "0/" prefix is two characters long, which is why ParseResponseString uses
            // Substring(2) to recover the raw id. For example, "abc" is stored as "0/abc" and read
            // back as "abc". Because the key is shared instance state, it must be set before the
            // request is made.
            this.info.UrlParams["articleId"] = "0/" + id;
            // The parsed result is read from DataObject. If DataObject is not an Article, the as
            // cast yields null, and null is returned.
            ResponseData response = await this.GetNetworkResponse(networkOptions);
            Article article = response.DataObject as Article;
            return article;
        }

        /// <summary>
        /// Prefetch the article
        /// </summary>
        /// <param name="id">Article Id</param>
        /// <param name="networkOptions">The network options</param>
        public async Task PrefetchArticle(string id, NetworkOptions networkOptions = NetworkOptions.None)
        {
            // This sets the same URL parameter as GetArticle, so a later GetArticle call on this
            // provider with the same id builds the same request parameters.
            this.info.UrlParams["articleId"] = "0/" + id;

            // The current URL and payload parameters are handed to the query service's prefetch
            // with default options. The method itself awaits nothing and returns no data.
            this.info.QueryService.PrefetchData(info.UrlParams, info.PayloadParams, new Platform.DataServices.PrefetchQueryServiceOptions());
        }
        #endregion

        #region Protected Methods.................................
        /// <summary>
        /// Base ParseResponse method to parse response string, convert the data to article object.
        /// </summary>
        /// <param name="data">Query response string</param>
        /// <returns>Parsed Article Object</returns>
        protected override object ParseResponseString(string data)
        {
            // The custom converter is supplied through the serializer settings, so block
            // attributes are deserialized into concrete types such as ContentData or
            // InlineImageData. Those types are what the switch in ConvertDataToArticle casts to.
            ArticleDisplayJson articleObj = JsonNet.Deserialize<ArticleDisplayJson>(data, JsonNet.CreateSettingsFromConverter(new BedrockDataPropertyBasedTypeConverter()));
            // If no article id was set, the id is empty. Otherwise the two-character "0/" prefix
            // added by GetArticle or PrefetchArticle is dropped.
            var id = this.info.UrlParams["articleId"] == null ? string.Empty : this.info.UrlParams["articleId"].Substring(2);
            return ConvertDataToArticle(articleObj, this.region, this.disableActions, id, this.source);
        }

        /// <summary>
        /// Converts the article JSON to an article
        /// </summary>
        /// <param name="articleObj">Deserialized response from bedrock that represents the article</param>
        /// <param name="region">Region for pano action</param>
        /// <param name="disableActions">if this is true do not add actions (i.e. related more from source (Pano SERP), 
        /// gifts, comments, etc...) called from Pano network calls to avoid 
        /// recursion and to improve load performance</param>
        /// <param name="articleId">The article Id</param>
        /// <param name="source">Source used when choosing the ad</param>
        /// <returns>Article</returns>
        public static Article ConvertDataToArticle(ArticleDisplayJson articleObj, string region, bool disableActions, string articleId, string source)
        {
            // A null articleObj yields this empty Article with no blocks at all, not even the
            // trailing blank block.
            Article article = new Article();

            if (articleObj != null)
            {
                // These locals hold a portrait title image that is held back in the title section
                // and inserted only after the first body block.
                string portraitImageUrl = "";
                int portraitImageHeight = 0;
                int potraitImageWidth = 0;
                string portraitImageCaption = "";
                string portraitImageAttribution = "";
                // This is the running slideshow position. It is incremented after each use, so the
                // first image that links to the slideshow gets index 0, the next gets 1, and so on
                // in display order.
                int imageIndex = 0;
                #region Add Title
                if (articleObj.Title != null)
                {
                    if (articleObj.Title.Publisher != null && articleObj.Title.Publisher.Image != null)
                    {
                        var imageView = articleObj.Title.Publisher.Image;
                        if (imageView != null && imageView.Url != null)
                        {
                            // The publisher logo becomes a PartnerLogo block and is the first
                            // block added to the article.
                            string logoUrl = imageView.Url.ToString();
                            if (logoUrl != null)
                            {
                                PartnerLogo publisherImage = new PartnerLogo(logoUrl);
                                article.Add(publisherImage);
                            }
                        }
                    }
                    if (articleObj.Title.TitleImage != null && articleObj.Title.TitleImage.Attributes != null)
                    {
                        var titleImageData = articleObj.Title.TitleImage.Attributes as TitleImageData;
                        if (titleImageData != null && titleImageData.Image != null)
                        {
                            ImageView originalImage = titleImageData.Image.Images.FirstOrDefault(img => img.Name == ImageTypeView.Original);
                            // A landscape or square original (Height <= Width) is shown straight
                            // away above the headline. For example, 600 high by 800 wide is shown
                            // here, while 900 high by 600 wide is treated as portrait and held
                            // back. If the original is missing, no title image is shown at all.
                            if (originalImage != null && originalImage.Height <= originalImage.Width)
                            {

                                string titleImageUrl = BedrockUtils.GetImageSizeUrl(titleImageData.Image, ImageTypeView.Original);
                                if (titleImageUrl != null)
                                {
                                    var pageUrl = UrlUtils.GetAppPageUrl(PageType.ArticleSlideshow);
                                    // The slideshow page pattern is filled as follows: {0} is the
                                    // article id, {1} is "article", {2} is the image index and {3}
                                    // is the region. A landscape title image consumes index 0.
                                    pageUrl = string.Format(CultureInfo.InvariantCulture, pageUrl, articleId, "article", imageIndex++, region);
                                    // The attribution is HTML-decoded only when it has content. A
                                    // null or empty attribution passes through unchanged.
                                    string titleImageAttribution = !string.IsNullOrEmpty(titleImageData.Image.Attribution) ? System.Net.WebUtility.HtmlDecode(titleImageData.Image.Attribution) : titleImageData.Image.Attribution;
                                    // The focus image is given an empty caption here, whereas the
                                    // held-back portrait version keeps its decoded caption.
                                    FocusImage titleImage = new FocusImage(titleImageUrl, originalImage.Height, originalImage.Width, string.Empty, titleImageAttribution,
                                    new RelayCommand(p => NavigationService.Navigate(pageUrl, "Navigation")));
                                    article.Add(titleImage);
                                }
                            }
                            else if (originalImage != null)
                            {
                                // Only the values are stored, and no index is consumed yet. The
                                // portrait image takes its index when it is placed after the first
                                // body, so the indices stay in display order.
                                portraitImageUrl = originalImage.Url.ToString();
                                portraitImageHeight = originalImage.Height;
                                potraitImageWidth = originalImage.Width;
                                portraitImageCaption = !string.IsNullOrEmpty(titleImageData.Image.Caption) ? System.Net.WebUtility.HtmlDecode(titleImageData.Image.Caption) : titleImageData.Image.Caption;
                                portraitImageAttribution = !string.IsNullOrEmpty(titleImageData.Image.Attribution) ? System.Net.WebUtility.HtmlDecode(titleImageData.Image.Attribution) : titleImageData.Image.Attribution;

                            }
                        }
                    }

                    Headline headline = null;
                    if (articleObj.Title.Headline != null)
                    {
                        // The headline is kept in a variable so that its decoded text can also
                        // become the metadata slug after all title blocks are added.
                        headline = new Headline(System.Net.WebUtility.HtmlDecode(articleObj.Title.Headline));
                        article.Add(headline);
                    }

                    // Whitespace-only authors are skipped. This Author block holds the writer's
                    // name, and a second Author block may follow with the combined publisher and
                    // date line.
                    if (articleObj.Title.Author != null && !string.IsNullOrWhiteSpace(articleObj.Title.Author))
                    {
                        Author author = new Author(System.Net.WebUtility.HtmlDecode(articleObj.Title.Author));
                        article.Add(author);
                    }

                    string publisherName = string.Empty;
                    if (articleObj.Title.Publisher != null && !string.IsNullOrWhiteSpace(articleObj.Title.Publisher.Name))
                    {
                        publisherName = System.Net.WebUtility.HtmlDecode(articleObj.Title.Publisher.Name);
                    }

                    string date = string.Empty;
                    // The timestamp is a Windows file time, which counts 100-nanosecond ticks
                    // since 1601 UTC. Zero or negative values are treated as having no date.
                    if (articleObj.Title.Date != null && articleObj.Title.Date.UtcTime > 0)
                    {
                        // Convert the utc file time
                        DateTime time = DateTime.FromFileTimeUtc(articleObj.Title.Date.UtcTime);
                        // The long date string follows the current culture, and the resource
                        // format wraps it in the article date text.
                        date = string.Format(CultureInfo.CurrentCulture, CommonResources.DateFormatArticle, time.ToLongDateString());
                    }

                    // When both a publisher and a date are known, they are merged into one Author
                    // line. The flow-direction mark keeps the publisher name ordered correctly
                    // next to the date in right-to-left or left-to-right UI. When only one is
                    // known, it gets its own Publisher or Date block.
                    if (!string.IsNullOrWhiteSpace(date) && !string.IsNullOrWhiteSpace(publisherName))
                    {
                        System.Windows.FlowDirection uiFlow = AppBase.UIFlowDirection;
                        string authorText = string.Format(CultureInfo.CurrentCulture, CommonResources.DateFormatArticleAuthor, DataUtils.AddFlowDirectionMark(uiFlow, CultureInfo.CurrentCulture, publisherName), date);
                        article.Add(new Author(authorText));
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(publisherName))
                        {
                            article.Add(new Publisher(publisherName));
                        }

                        if (!string.IsNullOrWhiteSpace(date))
                        {
                            article.Add(new Date(date));
                        }
                    }

                    // Set metadata
                    article.Metadata.HeadlineSlug = headline != null ? headline.Content : string.Empty;
                    // This is set to the decoded publisher name, or to empty when there is none.
                    article.Metadata.SourceName = publisherName;
                }
                #endregion // Add Title
                #region Add Blocks...............
                if (articleObj.Blocks.Count > 0)
                {
                    // bodyCount becomes 1 after the first body block is added. At the start of the
                    // next block's turn, the held-back portrait image is inserted and the count
                    // moves to 2, so the image appears at most once and only after a body. If no
                    // body block exists, the portrait image is never shown.
                    int bodyCount = 0;
                    var blocks = articleObj.Blocks;
                    // Blocks are added in response order. A return inside this lambda only ends
                    // the handling of the current block, much like a continue in a loop.
                    blocks.ForEach(block =>
                    {
                        // This check runs before the current block is inspected. The portrait
                        // image therefore goes directly after the first body, whatever the next
                        // block is, even a null block or one with null attributes.
                        if (!string.IsNullOrWhiteSpace(portraitImageUrl) && bodyCount == 1)
                        {
                            
                            var titleImagePageUrl = UrlUtils.GetAppPageUrl(PageType.ArticleSlideshow);
                            // The portrait image takes the next free index here, so any inline
                            // images that follow get higher indices.
                            titleImagePageUrl = string.Format(CultureInfo.InvariantCulture, titleImagePageUrl, articleId, "article", imageIndex++, region);
                            FocusImage titleImage = new FocusImage(portraitImageUrl, portraitImageHeight, potraitImageWidth, portraitImageCaption, portraitImageAttribution, 
                                new RelayCommand(p => NavigationService.Navigate(titleImagePageUrl, "Navigation")));
                            article.Add(titleImage);
                            bodyCount++;
                        }

                        if (block != null && block.Attributes != null)
                        {
                            switch (block.BlockType)
                            {
                                case ValmeTec.Client.Types.ArticleJson.BlockType.ContentData:
                                    ContentData contentAttrs = (ContentData)block.Attributes;
                                    // The content is trimmed before the support check and the
                                    // regex rewrites.
                                    string content = contentAttrs.Content.Trim();

                                    // Show article with supported type only
                                    bool isSupported = IsSupportedEntity(content);
                                    // IsSupportedEntity looks only at the first bing link in the
                                    // content. A block whose first such link is of an unknown
                                    // entity type is dropped entirely and does not count as a
                                    // body.
                                    if (!isSupported)
                                    {
                                        return;
                                    }

                                    // Replace all matching bing.com/news/search blah with the right nav URI
                                    content = ContentIdRegex.Replace(content, match => ReplaceEntityUrl(match, region));

                                    // xHTML parser doesn't like extra lines, so let's remove them
                                    content = ExtraLineBreakRegex.Replace(content, match => "<br/>");

                                    // Also remove any other extra white space, for example, tabs
                                    content = ExtraSpaceRegex.Replace(content, match => " ");

                                    // Decode all HTML encoded punctuation, for example '<' encoded as '&lt;', 
                                    // because we're feeding this output back into an xHTML parser
                                    content = System.Net.WebUtility.HtmlDecode(content);

                                    article.Add(new Body(content));
                                    // Only supported content blocks advance bodyCount, so the
                                    // portrait placement counts real bodies only.
                                    bodyCount++;
                                    break;

                                case ValmeTec.Client.Types.ArticleJson.BlockType.InlineImageData:
                                    InlineImageData inlineImage = block.Attributes as InlineImageData;
                                    if (inlineImage != null && inlineImage.Image != null)
                                    {
                                        ImageDescriptorView imageDesc = inlineImage.Image;
                                        // The original-size image object is required. If it or its
                                        // URL is missing, the inline image is skipped and no
                                        // slideshow index is used.
                                        var imageView = BedrockUtils.GetImageSizeObj(imageDesc, ImageTypeView.Original);
                                        if (imageView != null && imageView.Url != null)
                                        {
                                            var inlineImagePageUrl = UrlUtils.GetAppPageUrl(PageType.ArticleSlideshow);
                                            inlineImagePageUrl = string.Format(CultureInfo.InvariantCulture, inlineImagePageUrl, articleId, "article", imageIndex++, region);

                                            // The caption and attribution are passed through
                                            // without HTML decoding, unlike the title image's.
                                            InlineImage articleImage = new InlineImage(imageView.Url.AbsoluteUri, imageView.Height, imageView.Width, inlineImage.Image.Caption, inlineImage.Image.Attribution,
                                                new RelayCommand(p => NavigationService.Navigate(inlineImagePageUrl, "Navigation")));
                                            article.Add(articleImage);
                                        }
                                    }

                                    break;

                                case ValmeTec.Client.Types.ArticleJson.BlockType.VideoData:
                                    InlineVideoData inlineVideo = block.Attributes as InlineVideoData;
                                    if (inlineVideo != null && inlineVideo.Video != null && LauncherService != null)
                                    {
                                        var videoDesc = inlineVideo.Video;
                                        // A missing height or width becomes 0. Tapping the poster
                                        // launches the video source through the launcher service
                                        // rather than navigating to a page.
                                        InlineVideo articleVideo = new InlineVideo(videoDesc.PosterUrl.ToString(), videoDesc.Height != null ? videoDesc.Height.Value : 0, videoDesc.Width != null ? videoDesc.Width.Value : 0, videoDesc.Attribution,
                                            new RelayCommand(p => LauncherService.LaunchVideo(videoDesc.VideoSource, "Article")));
                                        article.Add(articleVideo);
                                    }

                                    break;

                                case ValmeTec.Client.Types.ArticleJson.BlockType.SlideshowData:
                                    SlideshowData slideshowData = block.Attributes as SlideshowData;
                                    // The slideshow URI, the navigation service and an
                                    // original-size thumbnail are all required. Otherwise the
                                    // block is skipped.
                                    if (slideshowData != null && slideshowData.Uri != null && NavigationService != null)
                                    {
                                        var image = slideshowData.Image;
                                        var thumbImage = BedrockUtils.GetImageSizeObj(image, ImageTypeView.Original);
                                        if (thumbImage != null && thumbImage.Url != null)
                                        {
                                            string pageUrl = UrlUtils.GetAppPageUrl(PageType.Slideshow);
                                            // The Slideshow page pattern is filled as follows: {0}
                                            // is the content id parsed from the slideshow URI, and
                                            // {1} and {2} are empty. It does not use the article's
                                            // running image index.
                                            pageUrl = string.Format(CultureInfo.InvariantCulture, pageUrl, BedrockUtils.GetContentId(slideshowData.Uri.ToString(), EntityType.Slideshow), string.Empty, string.Empty);

                                            var thumbObj = new InlineSlideshow(thumbImage.Url.AbsoluteUri, thumbImage.Height, thumbImage.Width, slideshowData.Image.Caption,
                                                new RelayCommand(p => NavigationService.Navigate(pageUrl, "Navigation")));
                                            article.Add(thumbObj);
                                        }
                                    }

                                    break;
                            }
                        }
                    });

                    // The first body was the last block, so the held-back portrait image follows it here.
                    if (!string.IsNullOrWhiteSpace(portraitImageUrl) && bodyCount == 1)
                    {
                        var lastTitleImagePageUrl = UrlUtils.GetAppPageUrl(PageType.ArticleSlideshow);
                        lastTitleImagePageUrl = string.Format(CultureInfo.InvariantCulture, lastTitleImagePageUrl, articleId, "article", imageIndex++, region);
                        // This uses the same construction and captured URL as the in-loop
                        // insertion. Incrementing bodyCount keeps the count consistent with that
                        // path.
                        article.Add(new FocusImage(portraitImageUrl, portraitImageHeight, potraitImageWidth, portraitImageCaption, portraitImageAttribution,
                            new RelayCommand(p => NavigationService.Navigate(lastTitleImagePageUrl, "Navigation"))));
                        bodyCount++;
                    }
                }
                #endregion // Add Blocks...........

                // Remove any dangling "More from Source XXX" block at the end since we need to add this at the bottom
                RemoveAnyDanglingMoreBlock(article);
                
                // The ad is added after the dangling-block cleanup and before the "more from
                // source" link, so it sits directly below the content.
                InjectAd(articleObj, article, source);
                // This configuration switch defaults to true when "EOABSupport" is not configured.
                bool useP4Actions = ConfigurationManager.Custom.GetBool("EOABSupport", true);

                // Add "More on" block
                if (!disableActions){
                    if (useP4Actions){
                        // The "more from source" link comes only from the response metadata, and
                        // is added only when action descriptors exist and disableActions is false.
                        if (articleObj.Metadata != null && articleObj.Metadata.ActionDescriptors != null && articleObj.Metadata.ActionDescriptors.Count() > 0) {
                            //need to read in P4 metadata
                            Metadata value = articleObj.Metadata;
                            //currently only support one actionDescriptor
                            ActionDescriptor descriptor = value.ActionDescriptors[0];
                            // Any null along this path is caught here, for example attributes that
                            // are not LaunchUriActionAttributes, a missing URI or icon, or a
                            // missing AppUriScheme setting. In that case no link block is added,
                            // and the article is still returned.
                            try {
                                ImageView image = descriptor.Icon;
                                string label = descriptor.Label;
                                LaunchUriActionAttributes launchUriAttr = descriptor.Attributes as LaunchUriActionAttributes;
                                string uriString = launchUriAttr.Uri.ToString();
                                string appUriScheme = ConfigurationManager.Custom.GetString("AppUriScheme");

                                //make sure and only create the more from partner block if the URI shape is correct
                                if (!string.IsNullOrEmpty(uriString) && uriString.StartsWith(appUriScheme, StringComparison.CurrentCultureIgnoreCase)) {
                                    //grab client name from the query string
                                    var match = SourceIdRegex.Match(uriString);
                                    // The regex's leading greedy ".*" makes it take the last
                                    // "sourceid=" in the URI, and the value ends at the next "&".
                                    // For example, "...?sourceid=abc&x=1" gives "abc". When there
                                    // is no match, the group value is empty and no block is added.
                                    var sourceId = match.Groups[1].Value;
                                    if (!String.IsNullOrEmpty(sourceId)) {
                                        // The partner page pattern receives the source id as {0}
                                        // and the region as {1}, with a null region becoming
                                        // empty.
                                        string url = string.Format(UrlUtils.PartnerPanoPageUrl, sourceId, region ?? string.Empty);
                                        article.Add(new MoreFromSource(label, image.Url.ToString(), image.Height, image.Width, new RelayCommand(p => NavigationService.Navigate(url, "Navigation"))));
                                    }
                                }
                            } catch {
                                //eat exceptions, we don't want to break the experience here
                            }
                        }
                    }

                }
                // Add a blank block
                article.Add(new ArticleBlocks(ValmeTec.Phone.Controls.BlockType.BlankBlock));
            }
            // The caller receives a new Article on every call. The method keeps no state of its
            // own besides the static services and regexes.
            return article;
        }

        private static void RemoveAnyDanglingMoreBlock(Article article)
        {
            // An empty article has nothing to check.
            if (article.Count() == 0)
            {
                return;
            }

            // Because this runs before the ad, partner link and blank block are added, the last
            // block here is the last block built from the title or content.
            IArticleBlock lastBlock = article.ElementAt(article.Count() - 1);

            Body lastBody = lastBlock as Body;
            if (lastBody == null)
            {
                return;
            }

            string lastContent = lastBody.Content;
            // The pattern matches "More<" in any letter case anywhere on a line of the body text,
            // not only at its end. Any last body containing it is removed, and only that one block
            // is removed.
            Match moreMatch = MoreRegex.Match(lastContent);
            if (moreMatch.Success)
            {
                article.Remove(lastBlock);
            }
        }

        private static bool IsSupportedEntity(string content)
        {
            // Only the first href="bing..." occurrence is examined. Content with no such link
            // counts as supported.
            Match m = ContentIdRegex.Match(content);

            if (m.Success)
            {
                // m.Value is the whole match, including the href=" prefix and the closing quote,
                // not just the captured link, and that whole text is what gets classified.
                string contentUrl = m.Value;

                EntityType entityType = BedrockUtils.GetBREntityType(contentUrl);
                if (entityType == EntityType.Unknown)
                {
                    return false;
                }
            }

            return true;
        }

        private static void InjectAd(ArticleDisplayJson articleObj, Article article, string source)
        {
            try
            {
                // The ad service is resolved on every call. A resolution failure is caught below,
                // and the article is then left without an ad.
                var adService = ApplicationService.Container.Resolve<IAdService>();

                if (adService.IsAdsEnabled())
                {
                    List<AdUnit> adUnitList = new List<AdUnit>();

                    if (articleObj.Metadata != null && articleObj.Metadata.PartnerAdInformation != null
                        && articleObj.Metadata.PartnerAdInformation.PartnerAds != null
                         && articleObj.Metadata.PartnerAdInformation.PartnerAds.Any())
                    {
                        // Ad units from all partner entries are merged in order, and entries with
                        // a null unit list are skipped.
                        foreach (PartnerAds partnerAd in articleObj.Metadata.PartnerAdInformation.PartnerAds)
                        {
                            if (partnerAd.AdUnits != null)
                            {
                                adUnitList.AddRange(partnerAd.AdUnits);
                            }
                        }
                    }
                    // ChooseAd is called even when the list is empty. Whether an ad comes back is
                    // decided by the ad service, and at most one InlineAd block is added.
                    var ad = adService.ChooseAd(AdContext.Article, adUnitList, source);
                    if (ad != null)
                    {
                        article.Add(new InlineAd(ad));
                    }
                }
            }
            catch
            {
                // Eat it and continue
            }
        }

        private static string ReplaceEntityUrl(Match m, string region)
        {
            // Group 1 is the link text without the href=" prefix and the quotes, and the entity
            // type decides both how the id is parsed and which page it links to.
            EntityType entityType = BedrockUtils.GetBREntityType(m.Groups[1].Value);
            string parsedId = BedrockUtils.GetContentId(m.Groups[1].Value, entityType);

            if (!string.IsNullOrWhiteSpace(parsedId))
            {
                string partialUrl;

                switch (entityType)
                {
                    case EntityType.Article:
                        partialUrl = UrlUtils.GetAppPageUrl(PageType.ThemedArticle);
                        // The ThemedArticle pattern is filled as follows: {0} is the parsed id,
                        // {1} and {2} are empty and {3} is the region. The result is wrapped back
                        // into an href attribute, so the surrounding tag stays well-formed.
                        partialUrl = string.Format(CultureInfo.InvariantCulture, partialUrl, parsedId, string.Empty, string.Empty, region);
                        return string.Format("href=\"{0}\"", partialUrl);

                    case EntityType.Slideshow:
                        partialUrl = UrlUtils.GetAppPageUrl(PageType.ThemedSlideshow);
                        // The ThemedSlideshow pattern takes one fewer argument: {0} is the id, {1}
                        // is empty and {2} is the region.
                        partialUrl = string.Format(CultureInfo.InvariantCulture, partialUrl, parsedId, string.Empty, region);
                        return string.Format("href=\"{0}\"", partialUrl);
                }
            }

            // Entity types other than Article and Slideshow, and links without a parseable id,
            // fall through to here. The matched attribute is then deleted from the content.
            return string.Empty;
        }

        #endregion
    }
}

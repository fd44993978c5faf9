namespace ValmeTec.Phone.Common.Utils
{
    /// <summary>
    /// This utility provides an approach for resolving narrow urls to complete urls. This is used by both mobileonly, and hybrid, so if an
    /// application is updated so that the structure of urls will work with both structures. As hybrid detects app type and adds a /hyb/
    /// as necessary. The goal is to not require a hybrid infra change ever, and to not require more subtle changes like this for each new
    /// app.
    /// </summary>
    public sealed class UrlUtils
    {
        /// <summary>
        /// Each template is a composite format string. Argument order follows the placeholder
        /// numbers, and values are inserted unescaped, so any escaping is up to the caller.
        /// </summary>
        public static string ArticleReaderPageUrl = "/ValmeTec.Phone.Pages;component/Views/ArticleReader.xaml?contentId={0}&categoryId={1}";
        public static string ThemedArticleReaderPageUrl = "/ValmeTec.Phone.Pages;component/Views/ArticleReader.xaml?contentId={0}&categoryId={1}&sourceId={2}&mkt={3}";
        public static string ArticleSlideshowPageUrl = "/ValmeTec.Phone.Pages;component/Views/Slideshow.xaml?contentId={0}&context={1}&startIdx={2}&mkt={3}";
        public static string SlideshowPageUrl = "/ValmeTec.Phone.Pages;component/Views/Slideshow.xaml?contentId={0}";
        public static string ThemedSlideshowPageUrl = "/ValmeTec.Phone.Pages;component/Views/Slideshow.xaml?contentId={0}&sourceId={1}&mkt={2}";
        public static string PartnerPanoPageUrl = "/ValmeTec.Phone.Pages;component/Views/PartnerPano.xaml?sourceId={0}&mkt={1}";
        /// <summary>
        /// A lowercase article, video or slideshow in entitytype is what GetBREntityType recognises
        /// in a URL.
        /// </summary>
        public static string NewsPageUrl = "/ValmeTec.Phone.Pages;component/Views/News.xaml?name={0}&id={1}&type={2}&entitytype={3}&mkt={4}";
        public static string MultiNewsPageUrl = "/ValmeTec.Phone.Pages;component/Views/MultiNews.xaml?name={0}&id={1}&type={2}&entitytype={3}&rssnames={4}&mkt={5}&rssfeed={6}";
        public static string SourcesSearchPageUrl = "/ValmeTec.Phone.Pages;component/Views/SourcesSearch.xaml?mode={0}";
        public static string NewsClusterEditPageUrl = "/ValmeTec.Phone.Pages;component/Views/NewsClusterEdit.xaml?mkt={0}";
        /// <summary>
        /// Has no placeholders, so it can be used without formatting.
        /// </summary>
        public static string SettingsPageUrl = "/ValmeTec.Phone.Pages;component/Views/SettingsPage.xaml";
        public static string PartnerMultiNewsPageUrl = "/ValmeTec.Phone.Pages;component/Views/PartnerMultiNews.xaml?id={0}&sectionId={1}&splitIndex={2}&mkt={3}";

        /// <summary>
        /// Gets url for page types.
        /// </summary>
        /// <param name="type">PageType</param>
        /// <returns>url for page type</returns>
        public static string GetAppPageUrl(PageType type)
        {
            // Only the listed page types map to a template. Any other value, including types with
            // a field above but no case here, returns null.
            switch (type)
            {
                case PageType.Article:
                    return ArticleReaderPageUrl;

                case PageType.ThemedArticle:
                    return ThemedArticleReaderPageUrl;

                case PageType.Slideshow:
                    return SlideshowPageUrl;

                case PageType.ThemedSlideshow:
                    return ThemedSlideshowPageUrl;

                case PageType.News:
                    return NewsPageUrl;

                case PageType.MultiNews:
                    return MultiNewsPageUrl;

                case PageType.SourcesSearch:
                    return SourcesSearchPageUrl;

                case PageType.NewsClusterEdit:
                    return NewsClusterEditPageUrl;

                case PageType.ArticleSlideshow:
                    return ArticleSlideshowPageUrl;

                default:
                    return null;
            }
        }
    }
}

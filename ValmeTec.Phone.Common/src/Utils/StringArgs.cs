/*
 * Shared enumerations for slideshow sizes, network request options, settings entities, news and
 * page kinds, screen resolutions and search modes.
 */
namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using UriUtils = ValmeTec.Phone.Common.Utils.UrlUtils;

    #region ArticleSlideshow

    public enum MaxSupportedSlideShowSize
    {
        None = 0,
        Regular = 768,
        Thumbnail = 222,
        Max = int.MaxValue
    }

    #endregion

    #region Network

    /// <summary>
    /// Flags combine: WifiOnly is 1 and BypassCache is 2, so asking for both gives 3; None is 0.
    /// </summary>
    [Flags]
    public enum NetworkOptions
    {
        None = 0,
        WifiOnly = 1 << 0,
        BypassCache = 1 << 1
    }

    #endregion

    #region Settings

    public enum EntityTypes { unknown, topic, source, newsCluster, deletedNewsCluster}

    public enum NewsType { Bedrock, BedrockPartner, BDITopic, BDISource, RSSSource }

    #endregion

    #region Pages

    public enum PageType { Article, Slideshow, News, MultiNews, ThemedArticle,
        ThemedSlideshow, SourcesSearch, NewsClusterEdit, ArticleSlideshow}

    #endregion

    #region Misc

    public enum Resolutions { WVGA, WXGA, HD720p, Unknown }

    /// <summary>
    /// SourceListPanel formats these lower-case names into the search page URL.
    /// </summary>
    public enum SearchMode { search, add }

    #endregion
}

/*
 * Holds the three kinds of ad lists parsed from an ad response; any of them may be null when
 * parsing yields no data.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using ValmeTec.Client.Types.CommonJson;
    using Platform;


    public class AdInformation
    {
        public IList<ClusterAd> ClusterAds { get; set; }
        public IList<AdUnit> ArticleReaderAds { get; set; }
        public IList<VideoAd> VideoAds { get; set; }
    }
}

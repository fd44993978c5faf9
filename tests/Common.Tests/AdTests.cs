using System;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Xunit;

namespace PhoneTests
{
    /// <summary>The ads feed as the ad service hands it out: article ads in turn, cluster ads by cluster, video ads.</summary>
    public class AdTests
    {
        /// <summary>
        /// The container comes from CommonApp, which starts the app once, on first use, for every
        /// test that touches it.
        /// </summary>
        static IAdService NewAdService() => CommonApp.Container.Resolve<IAdService>();

        [Fact]
        public void ArticleAdsTakeTurnsAndUnsupportedOnesGiveNone()
        {
            IAdService ads = NewAdService();

            Ad first = ads.GetAdAsync(AdContext.Article, NetworkOptions.None).Result;
            // Article ads alternate with a turn that has no ad. The second request gets null, and
            // the third gets the same instance as the first.
            Assert.Null(ads.GetAdAsync(AdContext.Article, NetworkOptions.None).Result);
            Assert.Same(first, ads.GetAdAsync(AdContext.Article, NetworkOptions.None).Result);
            Assert.Equal(("article-1", "test-ads-app", 432, 72, 1000), (first.AdUnitId, first.ApplicationId, first.Width, first.Height, first.Position));
            Assert.Equal("article", first.Tags["page"]);
        }

        [Fact]
        public void ClusterAdsMatchTheirClusterInThePanoramaSize()
        {
            IAdService ads = NewAdService();

            Ad world = ads.GetAdAsync(AdContext.Cluster, NetworkOptions.None, "WORLD").Result;
            // A null cluster asks for the home cluster's ad.
            Ad home = ads.GetAdAsync(AdContext.Cluster, NetworkOptions.None, null).Result;

            // The first ad of a cluster wins; one without a position goes last.
            Assert.Equal(("cluster-world", 408, 68, 1000), (world.AdUnitId, world.Width, world.Height, world.Position));
            Assert.Equal(("cluster-home", 3), (home.AdUnitId, home.Position));
            // A cluster the feed has no ad for gives null, not some other cluster's ad.
            Assert.Null(ads.GetAdAsync(AdContext.Cluster, NetworkOptions.None, "sports").Result);
        }

        [Fact]
        public void ListAdOfAClusterKeepsTheStandardSizeAfterTheClusterAd()
        {
            IAdService ads = NewAdService();

            // The cluster ad is taken first. The list ad that follows reuses its unit at 432 by
            // 72, not the cluster size of 408 by 68.
            ads.GetAdAsync(AdContext.Cluster, NetworkOptions.None, "world").Wait();
            Ad list = ads.GetAdAsync(AdContext.L2, "world").Result;

            Assert.Equal(("cluster-world", 432, 72), (list.AdUnitId, list.Width, list.Height));
        }

        [Fact]
        public void VideoAdCarriesItsProviderAndFrequencies()
        {
            Ad video = NewAdService().GetAdAsync(AdContext.Video, NetworkOptions.None).Result;

            Assert.Equal(("video-1", "TestAds", 2, -1), (video.AdUnitId, video.Provider, video.StartFrequency, video.RepeatFrequency));
            Assert.Equal(TestPhone.Url("/ads"), video.Server);
        }
    }
}

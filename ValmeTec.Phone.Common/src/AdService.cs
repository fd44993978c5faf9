/*
 * Serves ad models to article, L2, cluster and video screens from an in-memory cache that is
 * refilled through the injected provider at most once every five minutes. The constructor reads
 * configuration, and ads stay disabled unless an "Ads" dictionary with a non-blank ApplicationId
 * exists. Each request first calls ObtainAds, which fetches new data when the cache is stale and
 * rebuilds the article and video queues and the cluster dictionary through TransformAds. The
 * queues rotate, so each read sends the ad back to the tail. Partner sequences built by
 * TransformPartnerAds decide in ChooseAd which partner requests get an ad, and most failures are
 * swallowed and come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Platform.Configuration;
using Platform.Globalization;
using ValmeTec.Client.Types.CommonJson;

namespace ValmeTec.Phone.Common
{
    public class AdService : IAdService
    {
        /// <summary>
        /// Works out to 432 - 24 = 408 and is applied only to cluster requests.
        /// </summary>
        private const int PanoWidth = 432 - 12 - 12;

        /// <summary>
        /// Works out to 420 + 12 = 432. Together with AdHeight it is the default size that
        /// CreateModel gives every model.
        /// </summary>
        private const int AdWidth = 420 + 6 + 6;
        private const int AdHeight = 72;
        private const int PanoHeight = 68;

        /// <summary>
        /// Static, so all instances share it: each new AdService replaces the provider the others
        /// use.
        /// </summary>
        static IAdProvider _adProvider;

        /// <summary>
        /// Starts as DateTime.MinValue, which makes the first request always fetch.
        /// </summary>
        DateTime LastUpdated;

        bool AdsEnabled { get; set; }
        string Market { get; set; }
        public string ApplicationId { get; private set; }

        /// <summary>
        /// Keyed by lower-cased cluster id, or "home" when the id is blank. Replaced on every
        /// refresh.
        /// </summary>
        Dictionary<string, Ad> ClusterAds = new Dictionary<string, Ad>();
        Queue<Ad> ArticleAdsQueue = new Queue<Ad>();
        Queue<Ad> VideoAdsQueue = new Queue<Ad>();
        /// <summary>
        /// For each partner key, a rotating sequence of flags, with one flag per partner ad unit
        /// that is true where that unit's type is supported.
        /// </summary>
        Dictionary<string, Queue<bool>> PartnerAds = new Dictionary<string, Queue<bool>>();

        /// <summary>
        /// Only stores the provider and reads configuration. Nothing is fetched until the first ad
        /// request.
        /// </summary>
        public AdService(IAdProvider provider)
        {
            _adProvider = provider;
            LoadConfiguration();
        }

        /// <summary>
        /// Gets an Ad model requested by the context
        /// </summary>
        /// <param name="context">Context to get Ad for</param>
        /// <returns>Ad model object for the requested context</returns>
        public async Task<Ad> GetAdAsync(AdContext context, string contextKey = null)
        {
            return await GetAdAsync(context, NetworkOptions.None, contextKey);
        }

        /// <summary>
        /// Gets an Ad model requested by the context
        /// </summary>
        /// <param name="context">Context to get Ad for</param>
        /// <returns>Ad model object for the requested context</returns>
        public async Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None)
        {
            return await GetAdAsync(context, networkOptions, null);
        }

        /// <summary>
        /// Gets an Ad model requested by the context
        /// </summary>
        /// <param name="context">Context to get Ad for</param>
        /// <returns>Ad model object for the requested context</returns>
        public async Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None, string contextKey = null)
        {
            // Stays null when ads are disabled, the context is not handled, nothing matches, or
            // anything throws.
            Ad ad = null;

            try
            {
                if (!AdsEnabled)
                {
                    return null;
                }
                
                // Refreshes before reading so the lookups below see the latest fetch. Inside the
                // five-minute window it returns without a network call.
                await ObtainAds(networkOptions);

                switch (context)
                {
                    case AdContext.Article:
                        ad = await GetNextQueueAdAsync(ArticleAdsQueue);
                        break;
                    case AdContext.L2:
                        // L2 uses the same dictionary as Cluster but gives the shared instance
                        // back the standard 432x72 size.
                        ad = await GetMatchingAd(ClusterAds, contextKey);
                        if (ad != null)
                        {
                            ad.Width = AdWidth;
                            ad.Height = AdHeight;
                        }

                        break;
                    case AdContext.Cluster:
                        ad = await GetMatchingAd(ClusterAds, contextKey);
                        if (ad != null)
                        {
                            // The cluster dictionary hands back the same Ad instance each time, so
                            // this resize sticks to the stored model until an L2 request for the
                            // same key sets the standard size back.
                            ad.Width = PanoWidth;
                            ad.Height = PanoHeight;
                        }

                        break;
                    case AdContext.Video:
                        // Rotates the video queue in the same way as the article queue.
                        ad = await GetNextQueueAdAsync(VideoAdsQueue);
                        break;
                }
            }
            catch
            {
            }

            return ad;
        }

        /// <summary>
        /// Synchronous choice of an article ad. A null or empty source uses the house article
        /// queue, and any other source uses that partner's flag sequence. Any other context returns
        /// null.
        /// </summary>
        public Ad ChooseAd(AdContext context, IEnumerable<AdUnit> adUnits, string source)
        {
            try
            {
                if (!AdsEnabled)
                {
                    return null;
                }

                if (context == AdContext.Article)
                {
                    if (string.IsNullOrEmpty(source))
                    {
                        // Blocks the caller until the thread-pool refresh finishes, because this
                        // method cannot await.
                        Task.Run(() => ObtainAds(NetworkOptions.None)).Wait();
                        // Advances the article rotation even when the supplied ad units win below.
                        var next = this.GetNextQueueAd(this.ArticleAdsQueue);
                        // The first supported supplied unit takes priority over the queued ad. The
                        // queued ad is returned only when adUnits is null, empty or has no
                        // supported type.
                        if (next != null && adUnits != null && adUnits.Any())
                        {
                            var filteredAd = adUnits.Where(c => this.IsSupportedTypes(c.Type)).ToList();
                            if (filteredAd.Any())
                            {
                                return this.CreateModel(filteredAd.FirstOrDefault());
                            }
                        }

                        return next;
                    }
                    else
                    {
                        Queue<bool> detailQueue = null;
                        // A source that TransformPartnerAds never registered gets no ad.
                        if (adUnits != null && adUnits.Any() && this.PartnerAds.TryGetValue(source, out detailQueue))
                        {
                            var filteredAd = adUnits.Where(c => this.IsSupportedTypes(c.Type)).ToList();
                            if (filteredAd.Any())
                            {
                                // The flag is consumed only when a supported unit exists. For
                                // units [supported, unsupported] the queue is [true, false], so
                                // successive calls return an ad, then null, then an ad. The
                                // returned model is always the first supported unit, not the unit
                                // at the flag's position.
                                var nextAdType = detailQueue.Dequeue();
                                detailQueue.Enqueue(nextAdType);

                                if (nextAdType)
                                {
                                    return this.CreateModel(filteredAd.FirstOrDefault());
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Gets current ad service status.
        /// </summary>
        /// <returns>service status</returns>
        public bool IsAdsEnabled()
        {
            return AdsEnabled;
        }

        /// <summary>
        /// Only the first call for a key builds its sequence, and later calls with the same key are
        /// ignored. An empty articleAds leaves an empty queue whose Dequeue in ChooseAd throws, and
        /// the catch there turns that into null.
        /// </summary>
        public void TransformPartnerAds(string partnerKey, IEnumerable<AdUnit> articleAds)
        {
            if (!this.PartnerAds.ContainsKey(partnerKey))
            {
                Queue<bool> queueSequence = new Queue<bool>();
                foreach (var item in articleAds)
                {
                    queueSequence.Enqueue(this.IsSupportedTypes(item.Type));
                }

                this.PartnerAds.Add(partnerKey, queueSequence);
            }
        }

        /// <summary>
        /// Keeps clusters whose unit is present and of a supported type, and the first cluster seen
        /// for each normalized key wins. A missing position defaults to 1000. Any exception returns
        /// null instead of a dictionary.
        /// </summary>
        public Dictionary<string, Ad> TransformClusterAds(IEnumerable<ClusterAd> clusters)
        {
            try
            {
                var newClusterAds = new Dictionary<string, Ad>();

                if (clusters != null)
                {
                    var filteredClusters = clusters.Where(c => c.AdUnit != null && this.IsSupportedTypes(c.AdUnit.Type)).ToList();
                    foreach (ClusterAd i in filteredClusters)
                    {
                        if (i.AdUnit != null)
                        {
                            var key = string.IsNullOrWhiteSpace(i.AdClusterId) ? "home" : i.AdClusterId.ToLowerInvariant();
                            if (!newClusterAds.ContainsKey(key))
                            {
                                var clusterAd = this.CreateModel(i.AdUnit);
                                clusterAd.Position = i.AdClusterPosition ?? 1000;
                                newClusterAds.Add(key, clusterAd);
                            }
                        }
                    }
                }

                return newClusterAds;
            }
            catch
            {
            }
            return null;
        }

        void LoadConfiguration()
        {
            // Set before the try so that any configuration failure leaves ads off.
            AdsEnabled = false;
            try
            {
                var dictConfig = ConfigurationManager.Custom.GetDictionary("Ads");
                if (dictConfig != null)
                {
                    var appId = ConfigurationManager.Custom.GetDictionary("Ads").GetString("ApplicationId");

                    if (!string.IsNullOrWhiteSpace(appId))
                    {
                        ApplicationId = appId;
                        AdsEnabled = true;
                    }
                }
                
                // Runs even when ads are disabled. If it throws, Market stays null while
                // ApplicationId and AdsEnabled keep their values.
                Market = Marketization.GetCurrentMarketInfo().ValueAsString;
            }
            catch
            {
            }
        }

        async Task<AdInformation> ObtainAds(NetworkOptions networkOptions)
        {
            AdInformation adInfo = null;

            try
            {
                if (ShouldGetNewAds())
                {
                    // Calls the private provider overload, not the public context-based
                    // GetAdAsync.
                    adInfo = await GetAdAsync(networkOptions);

                    if (adInfo != null)
                    {
                        TransformAds(adInfo);
                        // Stamped only after a non-null result is transformed, so a null response
                        // or an exception leads to a retry on the next request.
                        LastUpdated = DateTime.UtcNow;
                    }
                }
            }
            catch
            {
            }

            return adInfo;
        }

        /// <summary>
        /// With LastUpdated at 10:00, a call at 10:04 compares 09:59 &gt; 10:00, which is false, so
        /// the cache is used. At 10:06 it compares 10:01 &gt; 10:00, which is true, so it
        /// refetches.
        /// </summary>
        bool ShouldGetNewAds()
        {
            //Return true if we've never gotten new ads or we've crossed our elapsed time threshold
            if (LastUpdated == DateTime.MinValue || DateTime.UtcNow.AddMinutes(-5) > LastUpdated)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Rebuilds the article queue, then the cluster dictionary, then the video queue. The video
        /// transform has no catch of its own, so its exceptions end here and can leave that queue
        /// partly filled.
        /// </summary>
        void TransformAds(AdInformation adInfo)
        {
            try
            {
                if (adInfo != null)
                {
                    TransformArticleAds(adInfo);

                    ClusterAds.Clear();
                    ClusterAds = TransformClusterAds(adInfo.ClusterAds);

                    TransformVideoAds(adInfo);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Article ads are not filtered by type here. GetNextQueueAd checks the type when an ad is
        /// read.
        /// </summary>
        void TransformArticleAds(AdInformation adInfo)
        {
            try
            {
                ArticleAdsQueue.Clear();
                if (adInfo.ArticleReaderAds != null)
                {
                    foreach (var ad in adInfo.ArticleReaderAds)
                    {
                        if (ad != null)
                        {
                            var articleModel = CreateModel(ad);
                            articleModel.Position = 1000;
                            ArticleAdsQueue.Enqueue(articleModel);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void TransformVideoAds(AdInformation adInfo)
        {
            VideoAdsQueue.Clear();
            if (adInfo.VideoAds != null)
            {
                var filteredAds = adInfo.VideoAds.Where(c => c.AdUnit != null && this.IsSupportedTypes(c.AdUnit.Type)).ToList();
                foreach (VideoAd ad in filteredAds)
                {
                    if (ad.AdUnit != null)
                    {
                        var videoAdModal = CreateModel(ad.AdUnit);
                        videoAdModal.Provider = ad.AdProvider;
                        // -1 stands in when the feed gives no frequency.
                        videoAdModal.StartFrequency = ad.AdStartFrequency ?? -1;
                        videoAdModal.RepeatFrequency = ad.AdRepeatFrequency ?? -1;
                        videoAdModal.Server = ad.AdServer;
                        VideoAdsQueue.Enqueue(videoAdModal);
                    }
                }
            }
        }

        /// <summary>
        /// Every model starts at 432x72 with the configured ApplicationId and the current Market.
        /// Callers adjust size or position afterward.
        /// </summary>
        Ad CreateModel(AdUnit ad)
        {
            Ad result = new Ad();
            result.ApplicationId = ApplicationId;
            result.AdUnitId = ad.Id;
            result.Width = AdWidth;
            result.Height = AdHeight;
            result.Type = ad.Type;
            result.CountryOrRegion = Market;

            if (ad.AdTags != null)
            {
                foreach (var tag in ad.AdTags)
                {
                    result.Tags.Add(tag.Key, tag.Value);
                }
            }

            return result;
        }

        async Task<Ad> GetNextQueueAdAsync(Queue<Ad> ad)
        {
            return GetNextQueueAd(ad);
        }

        /// <summary>
        /// Rotates by dequeuing and re-enqueuing. For [A, B, C] it returns A and leaves [B, C, A].
        /// An unsupported head still rotates but yields null, so the next call moves on to B.
        /// </summary>
        Ad GetNextQueueAd(Queue<Ad> ad)
        {
            if (ad != null && ad.Count > 0)
            {
                var next = ad.Dequeue();
                ad.Enqueue(next);

                if (!IsSupportedTypes(next.Type))
                {
                    return null;
                }

                return next;
            }

            return null;
        }

        async Task<Ad> GetMatchingAd(Dictionary<string, Ad> ads, string contextKey)
        {
            // Uses the same normalization as TransformClusterAds so keys match. "Sports" becomes
            // "sports", and a null or blank key becomes "home".
            var key = string.IsNullOrWhiteSpace(contextKey) ? "home" : contextKey.ToLowerInvariant();
            if (ads.ContainsKey(key))
            {
                return ads[key];
            }

            return null;
        }

        private bool IsSupportedTypes(string type)
        {
            // Lower-cases the type before checking the supported list. A null type throws here,
            // and callers' catch blocks turn that into no ad.
            return AdType.SupportedTypes.Contains(type.ToLowerInvariant());
        }

        async Task<AdInformation> GetAdAsync(NetworkOptions options)
        {
            // Uses the shared static provider, so the most recently constructed service's provider
            // answers.
            return await _adProvider.GetAdDataAsync(options);
        }
    }
}

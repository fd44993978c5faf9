/*
 * Builds a source list by fetching the list URL from SourcesUrlProvider and loading sources from
 * it through a SourcesListProvider. It then marks the sources that match items from the featured
 * provider and drops blocked ids. Each fetch is wrapped separately, so a failure is logged and
 * leaves that list empty instead of stopping the merge.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Resources;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class MergedSourceListProvider : NetworkProvider, IItemsProvider<SourceModel>
    {
        /// <summary>
        /// List of sources that should be blocked on the client.
        /// </summary>
        private static readonly List<string> blockedSources = new List<string>() { "newssource_more_nytimes_com", "newssource_more_online_wsj_com", "News_EN_GB_http_thetimes_co_uk" };

        private IItemsProvider<SourceModel> FeaturedProvider;

        private SourcesUrlProvider SourceUrlProvider;

        private string region;

        public MergedSourceListProvider(NetworkInfo info, IItemsProvider<SourceModel> featuredProvider, SourcesUrlProvider sourceUrlProvider, string region)
            : base(info)
        {
            this.FeaturedProvider = featuredProvider;
            this.SourceUrlProvider = sourceUrlProvider;
            this.region = region;
            // The region is applied to the info handed to the base class. The inner
            // SourcesListProvider built in GetItems gets its own NetworkInfo and receives the
            // region through its constructor.
            GlobalizationUtils.SetMarketToNetworkInfo(info, this.region);
        }

        public async Task<IEnumerable<SourceModel>> GetItems(NetworkOptions networkOptions)
        {
            List<SourceModel> providerSources = new List<SourceModel>();

            try
            {
                var url = await this.SourceUrlProvider.GetUrl(networkOptions);
                // The resolved URL travels as the url parameter of a fresh RSS NetworkInfo rather
                // than through this provider's own info.
                NetworkInfo sourceListNetworkInfo = new NetworkInfo("RSS");
                sourceListNetworkInfo.UrlParams.Add("url", url);

                var sourceList = new SourcesListProvider(sourceListNetworkInfo, this.region);
                providerSources = (await sourceList.GetItems(networkOptions)).ToList();
            }
            catch (Exception e)
            {
                this.classLogger.LogInfo(e.ToString());
            }

            List<SourceModel> featuredSources = new List<SourceModel>();
            try
            {
                featuredSources = (await this.FeaturedProvider.GetItems(networkOptions)).ToList();
            }
            catch (Exception e)
            {
                classLogger.LogInfo(e.ToString());
            }

            foreach (SourceModel source in featuredSources)
            {
                // Only the first source whose Featured_hash equals the featured item's Id is
                // updated: it gains the featured title as a category and takes over the featured
                // Id and Type. A source with null Categories is left untouched.
                var provider = providerSources.FirstOrDefault(s => { return s.Featured_hash == source.Id; });
                if (provider != null && provider.Categories != null)
                {
                    provider.Categories.Add(CommonResources.TitleFeatured);
                    provider.Id = source.Id;
                    provider.Type = source.Type;
                }
            }

            if (providerSources != null)
            {
                // Blocking runs after the Id overwrite above, so a matched source is checked under
                // its featured Id. The comparison ignores case, so an Id that differs from a
                // listed entry only in letter case is still removed.
                foreach (string blockedId in MergedSourceListProvider.blockedSources)
                {
                    Predicate<SourceModel> isBlocked = (s => s.Id.Equals(blockedId, StringComparison.OrdinalIgnoreCase));
                    if (providerSources.Exists(isBlocked))
                    {
                        providerSources.RemoveAll(isBlocked);
                    }
                }
            }

            return providerSources;
        }
    }
}

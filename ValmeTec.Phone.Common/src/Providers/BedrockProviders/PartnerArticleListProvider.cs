/*
 * Produces an article link list for a partner. The partner's source is fetched once at
 * construction, and its feed name is used to build a CustomPanoFeed request. A container-resolved
 * IArticleListProvider answers that request for the given category and market.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class PartnerArticleListProvider : IArticleListProvider
    {
        private string categoryId;

        private IPartnerProvider partnerProvider;

        private SourceModel source;

        private Task initializeSource;

        private string market;

        public PartnerArticleListProvider(IPartnerProvider partnerProvider, string categoryId, string market)
        {
            this.categoryId = categoryId;
            this.partnerProvider = partnerProvider;
            // Fetching starts here without awaiting; the stored task is awaited later, so any
            // failure from GetPartnerItem surfaces in GetArticleList.
            this.initializeSource = InitializeSourceAsync();
            this.market = market;
        }

        private async Task InitializeSourceAsync()
        {
            this.source = await this.partnerProvider.GetPartnerItem();
        }

        public async Task<List<string>> GetArticleList()
        {
            await this.initializeSource;

            if (this.source == null)
            {
                // A missing partner item yields null rather than an empty list.
                return null;
            }

            Dictionary<string, string> args = new Dictionary<string, string>();
            args["feedName"] = this.source.FeedName;
            NetworkInfo info = new NetworkInfo("CustomPanoFeed", args);
            var articleListProvider = ApplicationService.Container.Resolve<IArticleListProvider, NetworkInfo, string, string>(info, this.categoryId, this.market);
            var articleLinkList = await articleListProvider.GetArticleList();
            return articleLinkList;
        }

        public async Task<string> GetSource()
        {
            // Reads source without awaiting initializeSource, so it returns null until the partner
            // fetch has finished.
            return this.source != null ? this.source.Id : null;
        }
    }
}

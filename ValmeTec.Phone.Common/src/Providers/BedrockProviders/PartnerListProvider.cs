/*
 * Deserializes a partner data response into SourceModel entries tagged as featured and stamped
 * with the region given at construction. That region is also set as the market on the request
 * info.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Platform;
using Platform.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Client.Types.Partner;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class PartnerListProvider : NetworkProvider, IItemsProvider<SourceModel>
    {
        private string region;

        public PartnerListProvider(NetworkInfo info, string region)
            : base(info)
        {
            GlobalizationUtils.SetMarketToNetworkInfo(info, region);
            this.region = region;
        }

        public async Task<IEnumerable<SourceModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var respData = await GetNetworkResponse(networkOptions);
            // The as cast yields null when DataObject is not a sequence of SourceModel.
            return respData.DataObject as IEnumerable<SourceModel>;
        }

        protected override object ParseResponseString(string data)
        {
            var partnerData = JsonNet.Deserialize<PartnerDataView>(data);
            // A response that deserializes to null gives null, while a response without Sources
            // gives an empty list.
            if (partnerData == null)
            {
                return null;
            }

            var sources = new List<SourceModel>();
            if (partnerData.Sources != null)
            {
                foreach (var source in partnerData.Sources)
                {
                    var sourceModel = new SourceModel();
                    sourceModel.Id = source.Id;
                    sourceModel.Type = SourceType.Featured;
                    sourceModel.FeedName = source.FeedName;
                    sourceModel.Logo = source.ClusterLogo;
                    sourceModel.CssUrl = source.CssUrl;
                    sourceModel.Banner = source.HeaderLogo;
                    sourceModel.Name = source.DisplayName;
                    // FeaturedCategory is split on commas with no trimming or empty-entry removal.
                    // "News,Sports" gives two entries, "News, Sports" keeps a leading space on the
                    // second, and "A,,B" yields three entries including an empty string. A null
                    // value gives an empty list.
                    sourceModel.Categories = source.FeaturedCategory == null ? new List<string>() : new List<string>(source.FeaturedCategory.Split(new char[] { ',' }));
                    sourceModel.Description = source.Description;
                    sourceModel.Region = this.region;
                    sources.Add(sourceModel);
                }
            }

            return sources;
        }
    }
}

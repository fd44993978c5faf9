/*
 * Reads a news cluster configuration JSON and turns its visible category clusters backed by the
 * CMS data provider into NewsClusterDefinition objects. The market is put on the request info in
 * upper case.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class NewsClusterDefinitionsProvider : NetworkProvider, IItemsProvider<NewsClusterDefinition>
    {
        public NewsClusterDefinitionsProvider(NetworkInfo info, string market)
            : base(info)
        {
            GlobalizationUtils.SetMarketToNetworkInfo(this.info, market);
            // The market value set just above is upper-cased in place; if no market parameter is
            // present, nothing changes.
            if (this.info.UrlParams.ContainsKey("market"))
            {
                this.info.UrlParams["market"] = this.info.UrlParams["market"].ToUpper();
            }
        }

        public async Task<IEnumerable<NewsClusterDefinition>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var respData = await GetNetworkResponse(networkOptions);
            // The as cast yields null when DataObject is not a sequence of NewsClusterDefinition.
            return respData.DataObject as IEnumerable<NewsClusterDefinition>;
        }

        protected override object ParseResponseString(string data)
        {
            var clusterList = new List<NewsClusterDefinition>();

            var clustersDefinition = JObject.Parse(data);
            JArray entries = (JArray)(clustersDefinition["clustersDefinition"]);
            foreach (var entry in entries)
            {
                // Both checks are substring matches, so any clusterType containing CategoryControl
                // qualifies, and an entry is kept only if both hold.
                if (((string)entry["clusterType"]).Contains("CategoryControl") && ((string)entry["providerConfiguration"]["providerType"]).Contains("CMS.DataProvider"))
                {
                    // A missing hidden field counts as visible; only an explicit true skips the
                    // entry.
                    if (entry["hidden"] != null && (bool)entry["hidden"] == true)
                    {
                        continue;
                    }
                    var cluster = new NewsClusterDefinition();
                    cluster.Guid = (string)entry["guid"];
                    cluster.Title = (string)entry["title"];
                    cluster.CategoryKey = (string)entry["providerConfiguration"]["categoryKey"];
                    cluster.Market = (string)entry["providerConfiguration"]["market"];
                    clusterList.Add(cluster);
                }
            }
            return clusterList;
        }
    }
}

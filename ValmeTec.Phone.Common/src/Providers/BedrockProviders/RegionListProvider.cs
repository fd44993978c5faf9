/*
 * Loads the region list over the network through the NetworkProvider base class and turns the JSON
 * response into region models. The constructor applies the sources-feed market override to the
 * NetworkInfo. GetItems asks the base class for a response, whose DataObject is expected to be the
 * list built by ParseResponseString.
 */
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Newtonsoft.Json;
using Platform;
using Platform.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class RegionListProvider : NetworkProvider, IItemsProvider<RegionSourceInfoModel>
    {
        public RegionListProvider(NetworkInfo info)
            : base(info)
        {
            // Runs after the base constructor has already received the same info object.
            var marketSettings = GlobalizationUtils.GetSourcesFeedMarketOverride();
            GlobalizationUtils.SetMarketToNetworkInfo(info, marketSettings);

        }
        /// <summary>
        /// Call GetItems to populate the list of regions
        /// </summary>
        /// <param name="networkOptions">should we force a network refresh</param>
        /// <returns></returns>
        public async Task<IEnumerable<RegionSourceInfoModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            ResponseData response = await base.GetNetworkResponse(networkOptions);
            // The as cast yields null for anything other than a List of region models, including
            // the null returned when deserialization fails.
            IEnumerable<RegionSourceInfoModel> result = response.DataObject as List<RegionSourceInfoModel>;
            return result;
        }

        /// <summary>
        /// Parse non-stream based result using Json.NET
        /// </summary>
        /// <param name="data">json array data</param>
        /// <returns></returns>
        protected override object ParseResponseString(string data)
        {
            var clusterGroup = JsonNet.Deserialize<ClusterGroupView>(data);
            if (clusterGroup == null)
            {
                return null;
            }

            var list = new List<RegionSourceInfoModel>();
            // A missing Clusters array gives an empty list, not null.
            if (clusterGroup.Clusters != null)
            {
                foreach (var item in clusterGroup.Clusters)
                {
                    var model = item.EntityList;
                    // Clusters without an EntityList are skipped. Each kept one maps CollectionId
                    // to RegionId and CategoryName to RegionName.
                    if(model != null)
                    {
                        var regionSourceInfoModel = new RegionSourceInfoModel();
                        regionSourceInfoModel.RegionId = model.CollectionId;
                        regionSourceInfoModel.RegionName = model.CategoryName;
                        list.Add(regionSourceInfoModel);
                    }
                }
            }

            return list;
        }
    }
}

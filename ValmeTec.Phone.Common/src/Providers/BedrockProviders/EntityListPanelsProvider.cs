/*
 * Builds one entity-list panel for each qualifying cluster in a cluster-group response. The
 * overridden parse method transforms the response string into clusters and converts each
 * entity-list cluster's entities to models, optionally capped by entityCount. It then wraps those
 * models in a panel backed by a static items provider. GetItems reads the parsed object back from
 * the network response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Platform;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class EntityListPanelsProvider : NetworkProvider, IItemsProvider<EntityListPanel>
    {
        /// <summary>
        /// Per-panel entity cap, where -1 or any value of zero or below means there is no cap.
        /// </summary>
        private int entityCount;

        public EntityListPanelsProvider(NetworkInfo info, string market=null) : base(info)
        {
            entityCount = -1;
            // Both constructors apply the market override to the shared network info when the
            // provider is built.
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public EntityListPanelsProvider(NetworkInfo info, int entityCount, string market = null) : base(info)
        {
            this.entityCount = entityCount;
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var networkResponse = await GetNetworkResponse(networkOptions);
            // The as cast yields null if parsing returned null or an object of another type.
            var items = networkResponse.DataObject as IEnumerable<EntityListPanel>;
            return items;
        }

        protected override object ParseResponseString(string data)
        {
            var clusterGroupView = BedrockUtils.ClusterGroupTransform(data);
            if (clusterGroupView == null)
            {
                return null;
            }

            var panels = new List<EntityListPanel>();

            foreach (var cluster in clusterGroupView.Clusters)
            {
                // Clusters of other types, or clusters without an entity list or collection id,
                // produce no panel.
                if (cluster.ClusterType == ClusterTypeView.EntityList && cluster.EntityList != null && cluster.EntityList.CollectionId!=null)
                {
                    // Select is deferred, so the collection id is written onto each model only
                    // when the panel's provider enumerates the sequence.
                    var entities = GetEntityList(cluster.EntityList, this.entityCount).Select((entity) =>
                    {
                        entity.CategoryId = cluster.EntityList.CollectionId;
                        return entity;
                    });
                    var panel = EntityListPanelFactory.CreateEntityListPanel(
                        ApplicationService.Container,
                        new StaticItemsProvider<EntityModel>(entities),
                        cluster.EntityList.CategoryName, cluster.EntityList.CollectionId);
                    panels.Add(panel);
                }
            }
            return panels;
        }

        public static IEnumerable<EntityModel> GetEntityList(EntityListView entityList, int count)
        {
            var entities = new List<EntityModel>();
            var index = 0;
            foreach (var brEntity in entityList.Entities)
            {
                try
                {
                    entities.Add(EntityListProvider.GetEntityModel(brEntity));
                    // Only successful conversions advance the index, because a throwing conversion
                    // skips both Add and the increment. For example, with count 2 and a failing
                    // first entity, the second and third entities are returned.
                    if (count > 0)
                    {
                        if (++index == count)
                        {
                            break;
                        }
                    }
                }
                catch (System.Exception)
                {
                    //ignore
                }
            }
            return entities;
        }
    }
}

/*
 * Parses a cluster-group response into one flat list of entity models for a single category.
 * Entities from every entity-list cluster are merged, and each is stamped with the categoryId
 * given at construction rather than with the cluster's own collection id. An optional count caps
 * the total. The static conversion from a raw entity view to a model is also used by the panel
 * provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Platform;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class EntityListProvider : NetworkProvider, IItemsProvider<EntityModel>
    {
        private string categoryId;
        /// <summary>
        /// -1 or any value of zero or below means every entity is returned.
        /// </summary>
        private int count;
        public EntityListProvider(NetworkInfo info, string categoryId, string market)
            : base(info)
        {
            this.categoryId = categoryId;
            count = -1;
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        /// <summary>
        /// Chains to the main constructor, so the market is set first and the count is replaced
        /// afterwards.
        /// </summary>
        public EntityListProvider(NetworkInfo info, string categoryId, int count, string market) : this(info, categoryId, market)
        {
            this.count = count;
        }

        public async Task<IEnumerable<EntityModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var networkResponse = await GetNetworkResponse(networkOptions);
            var items = networkResponse.DataObject as IEnumerable<EntityModel>;
            return items;
        }

        protected override object ParseResponseString(string data)
        {
            var clusterGroupView = BedrockUtils.ClusterGroupTransform(data);
            if (clusterGroupView == null)
            {
                return null;
            }
            var entities = new List<EntityModel>();
            // The index is shared across clusters, and reaching the limit returns at once, so
            // the limit applies to all clusters together.
            var index = 0;
            foreach (var cluster in clusterGroupView.Clusters)
            {
                if (cluster.ClusterType == ClusterTypeView.EntityList && cluster.EntityList.CollectionId!=null)
                {
                    foreach (var brEntity in cluster.EntityList.Entities)
                    {
                        // An exception thrown by the conversion propagates out of this method and
                        // ends the whole parse.
                        var entity = GetEntityModel(brEntity);
                        entity.CategoryId = categoryId;
                        entities.Add(entity);
                        if (count > 0)
                        {
                            // With count 3 and two clusters holding 2 and 4 entities, the result
                            // holds both entities of the first cluster and only the first entity
                            // of the second.
                            if (++index == count)
                            {
                                return entities;
                            }
                        }
                    }

                }
            }
            return entities;
        }

        public static EntityModel GetEntityModel(EntityView brEntity)
        {
            // The type is derived from the destination and reused to extract the content id. HTML
            // tags are stripped from the headline, and two image URLs are built for the low and
            // high resolution sizes.
            return new EntityModel
            {
                Type = BedrockUtils.GetBREntityType(brEntity.Destination),
                Headline = DataUtils.CleanHtmlTags(brEntity.Content.Headline),
                ImageLowRes = BedrockUtils.GetImageSizeUrl(brEntity.Image, Phone.Common.Constants.BRConstants.LOCALUX_ENTITYLIST_LOW_RES_SIZE),
                ImageHighRes = BedrockUtils.GetImageSizeUrl(brEntity.Image, Phone.Common.Constants.BRConstants.LOCALUX_ENTITYLIST_HIGH_RES_SIZE),
                UpdatedTimeUtc =   brEntity.Content.PublicationDate?.Updated ?? brEntity.Content.PublicationDate?.Published,
                Source = brEntity.Content.Source.SourceName,
                IsExternalUrl = false,
                ContentId = BedrockUtils.GetContentId(brEntity.Destination, BedrockUtils.GetBREntityType(brEntity.Destination)),
                ExternalUrl = null
            };
        }


    }
}

/*
 * Gets the ordered article ids of one collection from a cluster-group network response. The
 * constructor stores the category id and writes the CMS market override into the network info.
 * GetArticleList requests the response and reads the list from its DataObject. ParseResponseString
 * is the override that builds that list, keeping only article entities from the matching
 * collection. GetSource always returns null, so panels built from this list get a null source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Platform;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class ArticleListProvider : NetworkProvider, IArticleListProvider
    {
        private string categoryId;

        public ArticleListProvider(NetworkInfo info, string categoryId, string market = null) : base(info)
        {
            this.categoryId = categoryId;
            // The override is written into the same info object that the base class uses for
            // requests.
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public async Task<List<string>> GetArticleList()
        {
            ResponseData r = await GetNetworkResponse();

            // If DataObject is not a string list, for example when parsing returned null, the cast
            // gives null.
            List<string> articleIds = r.DataObject as List<string>;

            return articleIds;
        }

        protected override object ParseResponseString(string data)
        {
            ClusterGroupView clusters = BedrockUtils.ClusterGroupTransform(data);

            // A response that cannot be transformed gives null; a response with no matching
            // cluster gives an empty list.
            if (clusters == null)
            {
                return null;
            }

            List<string> articleIds = new List<string>();

            foreach (ClusterView cluster in clusters.Clusters)
            {
                // Only destination-list clusters whose collection id equals the category id
                // contribute, and the comparison is case-sensitive. Ids are added in cluster
                // order, then entity order, and duplicates are kept.
                if (cluster.ClusterType == ClusterTypeView.DestinationList &&
                    cluster.EntityList.CollectionId != null &&
                    cluster.EntityList.CollectionId.Equals(this.categoryId))
                {
                    foreach (EntityView brEntity in cluster.EntityList.Entities)
                    {
                        string contentId = ArticleListProvider.GetArticleContentId(brEntity);

                        // Only accept article ids
                        if (!String.IsNullOrEmpty(contentId))
                        {
                            articleIds.Add(contentId);
                        }
                    }
                }
            }

            return articleIds;
        }

        /// <summary>
        /// Returns a content id only when the entity's destination resolves to an article. Null
        /// entities and other types give null, which the parser then drops.
        /// </summary>
        public static string GetArticleContentId(EntityView brEntity)
        {
            if (brEntity == null || brEntity.Destination == null)
            {
                return null;
            }

            EntityType entityType = BedrockUtils.GetBREntityType(brEntity.Destination);

            switch (entityType)
            {
                case EntityType.Article:
                    return BedrockUtils.GetContentId(brEntity.Destination, entityType);

                default:
                    return null;
            }
        }

        public async Task<string> GetSource()
        {
            return null;
        }
    }
}

/*
 * Requests the CustomPanoFeed feed for one partner feed and market, and turns the response into a
 * list of panel view models. ParseResponseString keeps only entity clusters that have an entity
 * list. Each of these becomes an entity-list panel until the split rule applies; after that, the
 * remaining clusters are collected into one trailing "more sections" panel. Ads are read from the
 * same response string. They are injected into entity lists when the ad service yields any
 * supported cluster ads, and article-reader ads are handed to the ad service for the source as a
 * side effect.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class PartnerPanelsProvider : NetworkProvider
    {
        public PartnerPanelsProvider(string feedName, string sourceId, bool showSections, string region)
            : base(new NetworkInfo("CustomPanoFeed"))
        {
            // The feed name goes into the request url parameters, and region sets the market on
            // the same request info.
            info.UrlParams["feedName"] = feedName;
            GlobalizationUtils.SetMarketToNetworkInfo(info, region);
            this.sourceId = sourceId;
            this.showSections = showSections;
            this.region = region;
        }

        private string sourceId;

        /// <summary>
        /// Count of entity panels built before later clusters become sections; no constructor
        /// changes it.
        /// </summary>
        private int splitIndex = 3;

        private bool showSections;

        private string region;

        protected override object ParseResponseString(string data)
        {
            ClusterGroupView clusterGroupView = BedrockUtils.ClusterGroupTransform(data);
            // A null transform means the text could not be read as a cluster group, so no panels
            // are built.
            if (clusterGroupView == null)
            {
                return null;
            }

            IAdService adService = ApplicationService.Container.Resolve<IAdService>();

            bool showAds = false;
            Dictionary<string, Ad> supportedAds = GetSupportedAds(data, adService, sourceId);
            // Ads are shown only when the dictionary is non-null and has at least one entry.
            if (supportedAds != null && supportedAds.Any())
            {
                showAds = true;
            }
            
            List<IPanelViewModel> panelList = new List<IPanelViewModel>();
            List<ClusterView> clusterList = new List<ClusterView>();
            foreach (var cluster in clusterGroupView.Clusters)
            {
                if (cluster.ClusterType == ClusterTypeView.Entities && cluster.EntityList != null)
                {
                    clusterList.Add(cluster);
                }
            }

            List<SectionModel> remainingSections = null;
            {
                // One-based and counted over entity panels only, so an ad position of 1 means the
                // first panel.
                int index = 1;
                int homePanelAd = GetPartnerHomePanelAdPosition(showAds, supportedAds);

                foreach (var cluster in clusterList)
                {
                    // Every cluster becomes its own panel when sections are off or fewer than five
                    // clusters qualify. Otherwise the first splitIndex (3) become panels and the
                    // rest become sections. Example: 7 clusters with sections on give 3 panels
                    // plus one sections panel holding 4 entries.
                    if (!showSections || panelList.Count() < splitIndex || clusterList.Count() < 5)
                    {
                        // Passing -1 disables the count limit in GetPartnerEntityList.
                        var partnerEntlityList = GetPartnerEntityList(cluster.EntityList, -1, cluster.EntityList.CollectionId, sourceId, region);
                        if (showAds)
                        {
                            partnerEntlityList = InjectPartnerAds(homePanelAd, index, supportedAds, partnerEntlityList, cluster);
                        }

                        StaticItemsProvider<EntityModel> dataSource = new StaticItemsProvider<EntityModel>(partnerEntlityList);

                        panelList.Add(EntityListPanelFactory.CreateEntityListPanel(ApplicationService.Container, dataSource, cluster.EntityList.CategoryName, cluster.EntityList.CollectionId));
                        index++;
                    }
                    else
                    {
                        if (remainingSections == null)
                        {
                            remainingSections = new List<SectionModel>();
                        }

                        // The source id is stored as the section's parent id.
                        remainingSections.Add(new SectionModel(cluster.EntityList.CategoryName, cluster.EntityList.CollectionId, sourceId, splitIndex, region));
                    }
                }
            }

            // Only non-null in the split case; it is added last, so the sections panel follows
            // every entity panel.
            if (remainingSections != null)
            {
                StaticItemsProvider<SectionModel> dataSourceSection = new StaticItemsProvider<SectionModel>(remainingSections);
                IPanelViewModel panel = SectionsListPanelFactory.CreateSectionsListPanel(ApplicationService.Container, dataSourceSection, CommonResources.MoreSections);
                panelList.Add(panel);
            }

            return panelList;
        }
        
        /// <summary>
        /// Returns null when ads are disabled or the response has no cluster ads. Article-reader
        /// ads are passed to the ad service with the source id, and nothing from that call is used
        /// here.
        /// </summary>
        private static Dictionary<string, Ad> GetSupportedAds(string data, IAdService adService, string sourceId)
        {
            Dictionary<string, Ad> supportedAds = null;
            if (adService.IsAdsEnabled())
            {
                AdsData adsData = BedrockUtils.ParseAdData(data);
                if (adsData != null && adsData.ClusterAds != null)
                {
                    supportedAds = adService.TransformClusterAds(adsData.ClusterAds);
                }

                if (adsData != null && adsData.ArticleReaderAds != null)
                {
                    adService.TransformPartnerAds(sourceId, adsData.ArticleReaderAds);
                }
            }

            return supportedAds;
        }

        /// <summary>
        /// Yields the "home" ad's position, or -1 when sections are off, ads are hidden or there is
        /// no "home" key. Because panel indexes start at 1, -1 never matches a panel.
        /// </summary>
        private int GetPartnerHomePanelAdPosition(bool showAds, Dictionary<string, Ad> supportedAds)
        {
            int homePanelAd = -1;
            if (showSections)
            {
                // The showAds check comes first, so supportedAds is never read while it may be
                // null.
                if (showAds && supportedAds.ContainsKey("home"))
                {
                    Ad ad = supportedAds["home"];
                    homePanelAd = ad.Position;
                }
            }

            return homePanelAd;
        }
        
        private IEnumerable<EntityModel> InjectPartnerAds(int homePanelAd, int index,
            Dictionary<string, Ad> supportedAds, IEnumerable<EntityModel> partnerEntlityList,
            ClusterView cluster)
        {
            // On the panel whose index equals the home ad position, the home ad is appended after
            // all entities of that panel.
            if (homePanelAd == index)
            {
                if (supportedAds.ContainsKey("home"))
                {
                    EntityModel entityHomeAd = new EntityModel();
                    entityHomeAd.Type = EntityType.Ad;
                    entityHomeAd.Data = supportedAds["home"];

                    List<EntityModel> entityList = new List<EntityModel>(partnerEntlityList);
                    entityList.Add(entityHomeAd);
                    partnerEntlityList = entityList;
                }
            }
            else if (!showSections)
            {
                string category = cluster.EntityList.CollectionId.ToLowerInvariant();
                if (supportedAds.ContainsKey(category))
                {
                    Ad ad = supportedAds[category];
                    EntityModel entityAd = new EntityModel { Type = EntityType.Ad, Data = ad };
                    var positionMax = partnerEntlityList.Count() - 1;
                    // Out-of-range positions fall back to the last index. Example: 5 entities give
                    // positionMax 4, so position 2 inserts before the third entity, while 9 or -1
                    // become 4 and append after all five. An empty list gives positionMax -1, and
                    // the ad is simply added.
                    var position = (ad.Position > positionMax || ad.Position < 0) ? positionMax : ad.Position;
                    var newList = new List<EntityModel>(partnerEntlityList);
                    if (position < positionMax)
                    {
                        newList.Insert(position, entityAd);
                    }
                    else
                    {
                        newList.Add(entityAd);
                    }

                    partnerEntlityList = newList;
                }
            }
            return partnerEntlityList;
        }

        /// <summary>
        /// Converts each entity and stamps its category, source and region, using empty strings for
        /// blank values. A positive count stops after that many entities, and the result is sorted
        /// newest first by UpdatedTimeUtc.
        /// </summary>
        private static IEnumerable<EntityModel> GetPartnerEntityList(EntityListView entityList, int count, string categoryId, string sourceId, string region)
        {
            List<EntityModel> entityModels = new List<EntityModel>();
            var length = 0;
            foreach (var entity in entityList.Entities)
            {
                var entityModel = EntityListProvider.GetEntityModel(entity);
                entityModel.CategoryId = string.Empty;
                if (!string.IsNullOrWhiteSpace(categoryId))
                {
                    entityModel.CategoryId = categoryId;
                }

                entityModel.SourceId = string.Empty;
                if (!string.IsNullOrWhiteSpace(sourceId))
                {
                    entityModel.SourceId = sourceId;
                }

                entityModel.Region = string.Empty;
                if (!string.IsNullOrWhiteSpace(region))
                {
                    entityModel.Region = region;
                }

                entityModels.Add(entityModel);
                if (count > 0)
                {
                    if (++length == count)
                    {
                        break;
                    }
                }
            }

            if (entityModels.Count() > 0)
            {
                // Sorting runs after the count cut, so a limit keeps the first entities in feed
                // order rather than the newest.
                entityModels = entityModels.OrderByDescending(e => e.UpdatedTimeUtc).ToList();
            }

            return entityModels; 
        }
    }
}

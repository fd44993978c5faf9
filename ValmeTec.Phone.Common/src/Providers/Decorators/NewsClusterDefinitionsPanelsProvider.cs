/*
 * Decorates a panel provider so that the panels shown, their order and their titles come from news
 * cluster definitions. GetItems fetches the full panel list and the definitions, then walks the
 * definitions in order, matching each one's CategoryKey to a panel Id and retitling that panel.
 * The output holds only matched panels, in definition order, and the panels are the inner
 * provider's own objects, changed in place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    /// <summary>
    /// NewsClusterDefinition instances are used to update EntityListPanel instances using Feed/NewsCluster Title and CategoryKey metadata. We do not merge NewsCluster categories.
    /// </summary>
    public class NewsClusterDefinitionsPanelsProvider : IItemsProvider<EntityListPanel>
    {
        private IItemsProvider<EntityListPanel> panelsProvider;
        private IItemsProvider<NewsClusterDefinition> clusterDefinitionProvider;

        public NewsClusterDefinitionsPanelsProvider(IItemsProvider<EntityListPanel> panelsProvider, IItemsProvider<NewsClusterDefinition> clusterDefinitionProvider)
        {
            this.panelsProvider = panelsProvider;
            this.clusterDefinitionProvider = clusterDefinitionProvider;
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            // A null panel list becomes empty, so every definition then matches nothing and the
            // result is an empty list.
            IEnumerable<EntityListPanel> fullPanelList = await panelsProvider.GetItems(networkOptions) ?? new List<EntityListPanel>();
            IEnumerable<NewsClusterDefinition> definitions = await clusterDefinitionProvider.GetItems(networkOptions);
            // Missing definitions give null rather than the unfiltered panels.
            if (definitions == null)
            {
                return null;
            }
            List<EntityListPanel> result = new List<EntityListPanel>();

            foreach (NewsClusterDefinition cluster in definitions)
            {
                // Definitions without a key or title, and the featured category in any casing, are
                // skipped.
                if (cluster.CategoryKey != null && cluster.Title != null && !cluster.CategoryKey.Equals("featured", StringComparison.OrdinalIgnoreCase))
                {
                    // Titles are deduplicated case-insensitively: with definitions titled "World"
                    // and then "WORLD", only the first is used.
                    if (!result.Exists(i => i.Title.Equals(cluster.Title, StringComparison.OrdinalIgnoreCase)))
                    {
                        foreach (var panel in fullPanelList)
                        {
                            // Keys match panel Ids ordinally and case-sensitively, and only the
                            // first matching panel is taken.
                            if (panel.Id != null && string.Compare(cluster.CategoryKey, panel.Id, StringComparison.Ordinal) == 0)
                            {
                                panel.ResetTitle(cluster.Title);
                                result.Add(panel);
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}

/*
 * Reorders news cluster panels using two title lists read from settings. It first removes panels
 * named in the deleted list. It then moves the panels named in the stored cluster list to the end,
 * in stored order. Titles are compared without regard to case, and names with no matching panel
 * are skipped. Panels that are not named keep their original relative order at the front.
 */
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    public class NewsClusterPersistedOrderProvider : IItemsProvider<EntityListPanel>
    {
        private IItemsProvider<EntityListPanel> panelsProvider;
        /// <summary>
        /// Resolved from the container in a field initializer, so the settings manager must be
        /// registered before an instance is constructed.
        /// </summary>
        private readonly ISettingsManager settingsManager = ApplicationService.Container.Resolve<ISettingsManager>();

        public NewsClusterPersistedOrderProvider(IItemsProvider<EntityListPanel> panelsProvider)
        {
            this.panelsProvider = panelsProvider;
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
      
            var sourceProviders = await this.panelsProvider.GetItems(networkOptions);
            if (sourceProviders == null)
                return null;

    
            string unsortedClustersNames = this.settingsManager.GetEntityValue(EntityTypes.newsCluster);
            string[] clusterNamesArray = Settings.Settings.GetItemsFromCollection(unsortedClustersNames);
            // Working on a copy leaves the inner provider's collection untouched by the removals
            // below.
            List<EntityListPanel> sortedClusters = new List<EntityListPanel>(sourceProviders);



            string deletedString = this.settingsManager.GetEntityValue(EntityTypes.deletedNewsCluster);
            string[] deletedArray = Settings.Settings.GetItemsFromCollection(deletedString);
            foreach (var deletedClusterTitle in deletedArray)
            {
                // Only the first matching panel is removed for each deleted title, so two panels
                // with the same title need two entries.
                int index = sortedClusters.FindIndex(i => (i.Title != null && i.Title.Equals(deletedClusterTitle, StringComparison.OrdinalIgnoreCase)));
                if (index >= 0)
                {
                    sortedClusters.RemoveAt(index);
                }
            }



            List<EntityListPanel> tempList = new List<EntityListPanel>();
            foreach (var clusterTitle in clusterNamesArray)
            {
                // Because a matched panel is removed from the list, a name repeated in the stored
                // list matches the next panel with that title, or nothing.
                int idx = sortedClusters.FindIndex(i => (i.Title != null && i.Title.Equals(clusterTitle, StringComparison.OrdinalIgnoreCase)));
                if (idx >= 0)
                {
                    tempList.Add(sortedClusters[idx]);
                    sortedClusters.RemoveAt(idx);
                }
            }

            // For example, with panels A, B, C, D and a stored list "C, A", B and D remain and C,
            // A are appended, giving B, D, C, A.
            sortedClusters.AddRange(tempList);

            return sortedClusters;
        }
    }
}

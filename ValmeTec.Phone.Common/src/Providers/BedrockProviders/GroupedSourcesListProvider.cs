/*
 * Fetches sources from an injected items provider and arranges them into titled groups for
 * display, one group per category. Each source is wrapped in a view model resolved from the
 * application container. It is placed in every category it lists, or under the all-sources label
 * when it lists none. Groups are gathered in a dictionary, then copied into a list with the
 * Featured group moved to the front.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class GroupedSourcesListProvider
    {
        /// <summary>
        /// Supplies the raw source models and is set only by the constructor.
        /// </summary>
        IItemsProvider<SourceModel> SourceListProvider;

        public GroupedSourcesListProvider(IItemsProvider<SourceModel> provider)
        {
            this.SourceListProvider = provider;
        }

        SourceViewModel GetItemViewModel(SourceModel item)
        {
            // Called once per placement, so a source listed under two categories is resolved
            // twice.
            return ApplicationService.Container.Resolve<SourceViewModel, SourceModel>(item);
        }

        /// <summary>
        /// Call GetItems to populate the list of sources
        /// </summary>
        /// <param name="networkOptions">should we force a network refresh</param>
        /// <returns></returns>
        public async Task<List<Group<SourceViewModel>>> GetGroupedItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            IEnumerable<SourceModel> sourceList = await this.SourceListProvider.GetItems(networkOptions);

            Dictionary<string, ObservableCollection<SourceViewModel>> GroupedSourceViewModels = new Dictionary<string, ObservableCollection<SourceViewModel>>();
            foreach (SourceModel item in sourceList)
            {
                // A source with categories "News" and "Sports" is added to both groups. One with
                // an empty category list goes to the empty key, which AddKeyValue maps to the
                // all-sources label.
                if (item.Categories.Count > 0)
                {
                    foreach (var key in item.Categories)
                    {
                        GroupedSourceViewModels = AddKeyValue(GroupedSourceViewModels, key, GetItemViewModel(item));
                    }
                }
                else
                {
                    GroupedSourceViewModels = AddKeyValue(GroupedSourceViewModels, string.Empty, GetItemViewModel(item));
                }
            }

            var listOfSources = new List<Group<SourceViewModel>>();

            // Always want 'Featured' catagory to be the first entry, if it exsist;
            if (GroupedSourceViewModels.ContainsKey(CommonResources.TitleFeatured))
            {
                listOfSources.Add(new Group<SourceViewModel>(CommonResources.TitleFeatured, GroupedSourceViewModels[CommonResources.TitleFeatured], null));
                // Removing Featured after copying it keeps the loop below from adding it a second
                // time.
                GroupedSourceViewModels.Remove(CommonResources.TitleFeatured);
            }

            // Adding rest of all other categories
            foreach (var keyPair in GroupedSourceViewModels)
            {
                // The other groups follow in dictionary enumeration order, which is not a sorted
                // order.
                listOfSources.Add(new Group<SourceViewModel>(keyPair.Key, keyPair.Value, null));
            }
            return listOfSources;
        }

        Dictionary<string, ObservableCollection<SourceViewModel>> AddKeyValue(Dictionary<string, ObservableCollection<SourceViewModel>> dictionary, string key, SourceViewModel source)
        {
            // Blank keys, including the empty string used for uncategorized sources, share the
            // all-sources group with any category literally named by that label.
            if (string.IsNullOrWhiteSpace(key))
            {
                key = CommonResources.LabelAllSources;
            }

            // The first source seen for a key creates its collection, and later ones append,
            // keeping provider order within each group.
            if (!dictionary.ContainsKey(key))
            {
                ObservableCollection<SourceViewModel> coll = new ObservableCollection<SourceViewModel>();
                coll.Add(source);
                dictionary.Add(key, coll);
            }
            else
            {
                dictionary[key].Add(source);
            }
            return dictionary;
        }
    }
}

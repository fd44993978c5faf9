/*
 * View model for a panel that shows sources in titled groups, lets the user tick sources, narrow
 * the list with a search string and switch region. Construction reads the saved selection from
 * settings into persistedSources, then loads sources and regions together when the network is up.
 * LoadSources and UpdateFilteredResults rebuild SelectedSources from persistedSources and hook a
 * CollectionChanged handler that copies later adds and removes back into persistedSources.
 * SaveSelectedSources writes persistedSources to settings and unpins tiles of sources that were
 * dropped. UpdateRegion swaps the provider and reloads only the sources.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Platform.Networking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.ViewModels
{
    public sealed class GroupedSourceListPanels : PanelBase
    {
        /// <summary>
        /// The list on display: either the same list object as availableSourceGroups when no filter
        /// applies, or a new list of filtered groups.
        /// </summary>
        private List<Group<SourceViewModel>> filteredSources;

        public List<Group<SourceViewModel>> FilteredSources
        {
            get { return this.filteredSources; }
            set { this.SetProperty(ref this.filteredSources, value, "FilteredSources"); }
        }

        /// <summary>
        /// Replaced with a new collection on every load and filter, so handlers attached to an old
        /// instance stop tracking the current selection.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SourceViewModel> selectedSources;

        public System.Collections.ObjectModel.ObservableCollection<SourceViewModel> SelectedSources
        {
            get { return this.selectedSources; }
            set { this.SetProperty(ref this.selectedSources, value, "SelectedSources"); }
        }
     
        private string searchBoxText;

        public string SearchBoxText
        {
            get { return this.searchBoxText; }
            set { this.SetProperty(ref this.searchBoxText, value, "SearchBoxText"); }
        }

        /// <summary>
        /// Starts as "Normal" and is switched to "Full" by ChooseMarketCommand; no other value is
        /// set here.
        /// </summary>
        private string regionListMode;

        public string RegionListMode
        {
            get { return this.regionListMode; }
            set { this.SetProperty(ref this.regionListMode, value, "RegionListMode"); }
        }

        private List<RegionSourceInfoModel> regionList;

        public List<RegionSourceInfoModel> RegionList
        {
            get
            {
                return this.regionList;
            }

            set
            {
                // List.Equals compares references, so assigning a new list with equal contents
                // still raises the change; while the field is null any assignment, null included,
                // raises it.
                if(this.regionList == null || !this.regionList.Equals(value))
                {
                    this.regionList = value;
                    this.OnPropertyChanged("RegionList");
                }
            }
        }

        /// <summary>
        /// -1 means no region is chosen yet or the current market id matched no entry, since
        /// FindIndex returns -1 when nothing matches.
        /// </summary>
        private int currentRegionIndex = -1;

        public int CurrentRegionIndex
        {
            get
            {
                return this.currentRegionIndex;
            }

            set
            {
                if(!this.currentRegionIndex.Equals(value))
                {
                    this.currentRegionIndex = value;
                    this.OnPropertyChanged("CurrentRegionIndex");
                }
            }
        }

        private bool isAddMode;

        public bool IsAddMode
        {
            get
            {
                return this.isAddMode;
            }

            set
            {
                if(!this.isAddMode.Equals(value))
                {
                    this.isAddMode = value;
                    this.OnPropertyChanged("IsAddMode");
                }
            }
        }

        private bool isEmptySearchResultsSet;

        public bool IsEmptySearchResultsSet
        {
            get
            {
                return this.isEmptySearchResultsSet;
            }

            set
            {
                this.SetProperty(ref this.isEmptySearchResultsSet, value, "IsEmptySearchResultsSet");
            }
        }

        private ApplicationBarMode appBarMode;

        public ApplicationBarMode AppBarMode
        {
            get
            {
                return this.appBarMode;
            }

            set
            {
                this.SetProperty(ref appBarMode, value, "AppBarMode");
            }
        }

        public DelegateExecuteCommand ChooseMarketCommand { get; private set; }
        public RelayCommand<string> PopulateSearchBox { get; private set; }
        private GroupedSourcesListProvider GroupedProvider { get; set; }
        private ISettingsManager CommonSettings { get; set; }
        /// <summary>
        /// Unfiltered result of the last LoadSources; stays null until the first load finishes, and
        /// UpdateFilteredResults does nothing until then.
        /// </summary>
        private List<Group<SourceViewModel>> availableSourceGroups;
        /// <summary>
        /// Working selection as SourceModels, seeded from settings and matched with
        /// SourceModel.comparer; it outlives filtering, so sources hidden by a search keep their
        /// selected state.
        /// </summary>
        private List<SourceModel> persistedSources;
        private IItemsProvider<RegionSourceInfoModel> regionListProvider;

        public GroupedSourceListPanels(GroupedSourcesListProvider groupProvider, IItemsProvider<RegionSourceInfoModel> regionListProvider, string title)
            : base(true)
        {           
            this.GroupedProvider = groupProvider;           
            this.Title = title;
            this.PopulateSearchBox = new RelayCommand<string>(q => this.UpdateFilteredResults(q));
            this.CommonSettings = ApplicationService.Container.Resolve<ISettingsManager>();
            // Must run after CommonSettings is resolved above, because GetSelectedSources reads
            // through it.
            this.persistedSources = this.GetSelectedSources();
            this.regionListProvider = regionListProvider;
            CurrentRegionIndex = -1;            
            this.ChooseMarketCommand = new DelegateExecuteCommand(() => this.ChooseMarket_Click());
            // Stays disabled until LoadRegions receives at least one region.
            this.ChooseMarketCommand.CanExecuteValue = false;            
            this.AppBarMode = ApplicationBarMode.Minimized;            
            RegionListMode = "Normal";

            //Offline scenario
            if(NetworkManager.Instance.IsNetworkAvailable)
            {
                this.PanelLoad();
            }
            else
            {
                // Nothing is loaded offline, so availableSourceGroups stays null and search input
                // is ignored until a load succeeds.
                this.State = PanelState.OfflineError;
            }
        }

        public override void PanelLoad()
        {
            this.NetworkPanelLoadWrapper(() => this.LoadAsync());
        }

        public override void PanelRefresh()
        {
            this.NetworkPanelRefreshWrapper(() => this.LoadAsync(NetworkOptions.BypassCache));
        }

        public async Task LoadAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            // Both loads start before either is awaited, so they run side by side; WhenAll faults
            // if LoadSources throws, while LoadRegions swallows provider errors itself.
            var task1 = this.LoadSources(networkOptions);
            var task2 = this.LoadRegions(networkOptions);

            await Task.WhenAll(task1, task2);
        }

        /// <summary>
        /// Re-populate the list with updated list of cards
        /// </summary>
        public async void UpdateRegion(string region)
        {
            if (NetworkManager.Instance.IsNetworkAvailable)
            {
                Func<Task> task = async () => 
                {
                    // A new provider is resolved with the region as its argument; the region list
                    // and persistedSources are left as they are, so ticks on sources that also
                    // exist in the new region carry over.
                    this.GroupedProvider = ApplicationService.Container.Resolve<GroupedSourcesListProvider, string>(region);
                    await this.LoadSources();
                };

                await this.NetworkPanelLoadWrapper(task);
            }
            else
            {
                this.State = PanelState.OfflineError;
            }
        }

        private async Task LoadSources(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var source = await this.GroupedProvider.GetGroupedItems(networkOptions);

            // Assigning FilteredSources the full list drops any filter in force; the search text
            // itself is not cleared.
            this.FilteredSources = this.availableSourceGroups = source;

            // Update the source list (selected items)
            var selected = new System.Collections.ObjectModel.ObservableCollection<SourceViewModel>();
            foreach (var group in source)
            {
                foreach (var item in group)
                {
                    // A loaded item counts as selected when persistedSources holds an equal model
                    // by SourceModel.comparer, so selection survives reloads that produce new view
                    // model objects.
                    if (this.persistedSources.Contains(item.Source, SourceModel.comparer))
                    {
                        selected.Add(item);
                    }
                }
            }

            SelectedSources = selected;
            // The handler is attached only after the collection is filled, so building the initial
            // selection does not echo adds back into persistedSources.
            this.SelectedSources.CollectionChanged += this.SelectedSourcesCollection_CollectionChanged;
        }

        private async Task LoadRegions(NetworkOptions networkOptions = NetworkOptions.None)
        {
            try
            {
                var regions = await this.regionListProvider.GetItems(networkOptions);
                this.RegionList = regions.ToList();
            }
            catch (Exception)
            { }

            // Populate selectedRegionName
            string currentRegion = GlobalizationUtils.GetCMSMarketOverride();
            if (this.RegionList != null && this.RegionList.Count > 0)
            {
                // Case-insensitive match on RegionId; with ids "en-us" and "fr-fr" and a market
                // override of "FR-FR" the index becomes 1.
                CurrentRegionIndex = this.RegionList.FindIndex(item => item.RegionId.Equals(currentRegion, StringComparison.OrdinalIgnoreCase));
                this.ChooseMarketCommand.CanExecuteValue = true;
                this.AppBarMode = ApplicationBarMode.Default;
            }
        }

        /// <summary>
        /// Mirrors user ticks into persistedSources: Add appends models not already present, Remove
        /// deletes them; Reset, Replace and Move are ignored.
        /// </summary>
        private void SelectedSourcesCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        var source = item as SourceViewModel;
                        if (!this.persistedSources.Contains(source.Source, SourceModel.comparer))
                        {
                            this.persistedSources.Add(source.Source);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        var sm = item as SourceViewModel;
                        if (this.persistedSources.Contains(sm.Source, SourceModel.comparer))
                        {
                            // Removal matches on Id ignoring case, so every persisted entry with
                            // that Id goes at once, even though the Contains check before it uses
                            // SourceModel.comparer.
                            this.persistedSources.RemoveAll(
                                s => s.Id.Equals(sm.Source.Id, StringComparison.OrdinalIgnoreCase));

                        }
                    }

                    break;
            }
        }

        public void UpdateFilteredResults(string filter)
        {
            if (this.availableSourceGroups == null)
            {
                return;
            }

            // Detaching first means later changes to the outgoing collection no longer reach
            // persistedSources, so selections hidden by the new filter are not removed.
            if (this.SelectedSources != null)
            {
                this.SelectedSources.CollectionChanged -= this.SelectedSourcesCollection_CollectionChanged;
            }

            // Null or empty text restores the full list object.
            if (string.IsNullOrEmpty(filter))
            {
                this.FilteredSources = this.availableSourceGroups;
            }
            else //SearchBox has text
            {
                List<Group<SourceViewModel>> filtered = new List<Group<SourceViewModel>>();
                foreach (var group in this.availableSourceGroups)
                {
                    ObservableCollection<SourceViewModel> filteredItems = new ObservableCollection<SourceViewModel>();
                    foreach (var source in group)
                    {
                        // Case-insensitive substring match on DisplayName; filter "news" matches
                        // "World News". Groups left with no matches are dropped, and kept ones are
                        // rebuilt with the original Title and Navigate.
                        if (source.DisplayName.ToLower().Contains(filter.ToLower()))
                        {
                            filteredItems.Add(source);
                        }
                    }

                    if (filteredItems.Count > 0)
                    {
                        Group<SourceViewModel> filteredGroup = new Group<SourceViewModel>(group.Title, filteredItems, group.Navigate);
                        filtered.Add(filteredGroup);
                    }
                }

                this.FilteredSources = filtered;
            }

            // Update the source list (selected items)
            ObservableCollection<SourceViewModel> selected = new ObservableCollection<SourceViewModel>();
            foreach (var source in this.FilteredSources)
            {
                foreach (var item in source)
                {
                    if (this.persistedSources.Contains(item.Source, SourceModel.comparer))
                    {
                        selected.Add(item);
                    }
                }
            }

            this.SelectedSources = selected;

            // True when no group has a match, and also when the full list itself is empty.
            this.IsEmptySearchResultsSet = this.FilteredSources.Count == 0;

            this.SelectedSources.CollectionChanged += this.SelectedSourcesCollection_CollectionChanged;
        }

        /// <summary>
        /// The stored source value is split into item ids by GetItemsFromCollection, and each id's
        /// JSON metadata is deserialized into a SourceModel; an empty collection yields an empty
        /// list.
        /// </summary>
        private List<SourceModel> GetSelectedSources()
        {
            List<SourceModel> sources = new List<SourceModel>();
            string id = this.CommonSettings.GetEntityValue(EntityTypes.source);
            string[] entities = Settings.Settings.GetItemsFromCollection(id);
            foreach (var item in entities)
            {
                string metadata = this.CommonSettings.GetEntityMetadata(item, EntityTypes.source);
                sources.Add(JsonConvert.DeserializeObject<SourceModel>(metadata));
            }

            return sources;
        }

        /// <summary>
        /// Writes selected sources info back to settings
        /// </summary>
        public void SaveSelectedSources()
        {
            ISettingsManager settings = ApplicationService.Container.Resolve<ISettingsManager>();          
            string id = settings.GetEntityValue(EntityTypes.source);
            // The old list has to be read before SetEntityValue below overwrites it, since it
            // decides which tiles to unpin.
            string[] entities = Settings.Settings.GetItemsFromCollection(id); // Retrieve all sources which were previously saved              

            List<SourceModel> oldSourceList = new List<SourceModel>();
            foreach (var item in entities)
            {
                string metadata = settings.GetEntityMetadata(item, EntityTypes.source);
                oldSourceList.Add(JsonConvert.DeserializeObject<SourceModel>(metadata));
            }

            // Update sources which should be selected
            Dictionary<string, string> sourcesMetadata = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated key, so persistedSources must hold each Id only
            // once for the save to succeed.
            this.persistedSources.ForEach(s => sourcesMetadata.Add(s.Id, JsonConvert.SerializeObject(s)));

            string persistedSources = Settings.Settings.GetCollectionFromItems(this.persistedSources.Select(s => s.Id));
            // Stores the joined Id collection together with each source's JSON, the same shape
            // GetSelectedSources reads back.
            this.CommonSettings.SetEntityValue(EntityTypes.source, persistedSources, sourcesMetadata);


            //Unpin notification and streaming tiles:
            foreach (var source in oldSourceList)
            {
                if (source != null)
                {
                    // Id comparison here is case-sensitive, unlike the case-insensitive removal in
                    // the collection handler; null entries in the old list are skipped.
                    if (this.persistedSources.Find(s => s.Id.Equals(source.Id)) == null) //this source was removed by the user
                    {
                        // The tile is identified by name and by the page URI from GetQueryString,
                        // so that URI has to be built the same way as when the tile was pinned.
                        TileManager tileManager = new TileManager(source.Name, new Uri(GetQueryString(source), UriKind.RelativeOrAbsolute), new Uri("Assets/Logos/Source_110.png", UriKind.Relative), new Uri("Assets/Logos/Source_202.png", UriKind.Relative));
                        tileManager.UnpinPage();
                    }
                }
            }
        }

        /// <summary>
        /// Get query string of the source
        /// </summary>
        /// <param name="source">Source info</param>
        private string GetQueryString(SourceModel source)
        {
            string queryString = string.Empty;
            switch (source.Type)
            {
                case SourceType.Featured:
                    queryString = string.Format(System.Globalization.CultureInfo.InvariantCulture, UrlUtils.PartnerPanoPageUrl, source.Id, source.Region);
                    break;

                case SourceType.BDI:
                    queryString = string.Format(System.Globalization.CultureInfo.InvariantCulture, UrlUtils.NewsPageUrl, WebUtility.UrlEncode(source.Name), WebUtility.UrlEncode(source.Id), NewsType.BDISource, EntityTypes.source, source.Region);
                    break;

                case SourceType.RSS:
                    queryString = string.Format(System.Globalization.CultureInfo.InvariantCulture, UrlUtils.MultiNewsPageUrl, WebUtility.UrlEncode(source.Name), WebUtility.UrlEncode(source.Id), NewsType.RSSSource, EntityTypes.source, WebUtility.UrlEncode(source.RssNames), source.Region, WebUtility.UrlEncode(source.RssFeeds));
                    break;

                default:
                    break;
            }

            return queryString;
        }
        /// <summary>
        /// Reached only after LoadRegions has enabled the command by finding regions.
        /// </summary>
        private void ChooseMarket_Click()
        {
            RegionListMode = "Full";
        }
    }
}

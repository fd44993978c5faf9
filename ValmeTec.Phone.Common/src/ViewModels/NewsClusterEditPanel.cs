/*
 * Lets the user choose which entity groups stay selected. LoadAsync fills FilteredItems with every
 * group from one provider and SelectedItems with the saved groups from another. It records the
 * saved titles and marks every unselected title as deleted. A collection-change handler then keeps
 * both title lists in step as the user adds or removes groups, and flags the current panel for
 * refresh. PersistItems writes both lists to settings and unpins the tile of each deleted title
 * that the previously stored list contained. It reads FilteredItems, so it needs a completed load
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;
namespace ValmeTec.Phone.Common.ViewModels
{
    public class NewsClusterEditPanel : PanelBase
    {
        ObservableCollection<EntityGroup> filteredItems;
        ObservableCollection<EntityGroup> selectedItems;
        readonly IItemsProvider<EntityListPanel> allEntitiesProvider;
        readonly IItemsProvider<EntityListPanel> persistedEntitiesProvider;
        /// <summary>
        /// Titles rather than groups are tracked, because PersistItems stores and compares them as
        /// strings against the settings value.
        /// </summary>
        List<string> persistedItems;
        List<string> deletedItems;

        readonly ISettingsManager settingsManager;

        public static NewsClusterEditPanel Create(IItemsProvider<EntityListPanel> allEntitiesProvider, IItemsProvider<EntityListPanel> persistedEntitiesProvider, string title)
        {
            return new NewsClusterEditPanel(allEntitiesProvider, persistedEntitiesProvider);
        }

        public ObservableCollection<EntityGroup> FilteredItems
        {
            get
            {
                return filteredItems;
            }
            set
            {
                SetProperty<ObservableCollection<EntityGroup>>(ref filteredItems, value, "FilteredItems");
            }
        }

        public ObservableCollection<EntityGroup> SelectedItems
        {
            get
            {
                return selectedItems;
            }
            set
            {
                SetProperty<ObservableCollection<EntityGroup>>(ref selectedItems, value, "SelectedItems");
            }
        }

        public NewsClusterEditPanel(IItemsProvider<EntityListPanel> allEntitiesProvider, IItemsProvider<EntityListPanel> persistedEntitiesProvider)
                : base(true)
        {
            // The settings manager comes from the application container instead of a constructor
            // argument.
            this.settingsManager = ApplicationService.Container.Resolve<ISettingsManager>();
            this.allEntitiesProvider = allEntitiesProvider;
            this.persistedEntitiesProvider = persistedEntitiesProvider;
            persistedItems = new List<string>();
            deletedItems = new List<string>();
            // Loading starts during construction, after both title lists exist, because LoadAsync
            // clears and fills them.
            PanelLoad();
        }

        void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AppGlobals appGlobals = ApplicationService.Container.Resolve<AppGlobals>();
            switch (e.Action)
            {
                // For example, adding the group "Sports" appends "Sports" to persistedItems and
                // drops it from deletedItems if it was there.
                case NotifyCollectionChangedAction.Add:
                    // Add newly added items to persisted items
                    foreach (EntityGroup group in e.NewItems)
                    {
                        persistedItems.Add(group.Title);
                        deletedItems.Remove(group.Title);
                        // Set once per item, which has the same effect as setting it once; this
                        // handler only ever turns the flag on.
                        appGlobals.RefreshCurrentPanelOnReturn = true;
                    }
                    break;
                // Replace, Move and Reset actions match no case, so the title lists change only on
                // single adds and removes.
                case NotifyCollectionChangedAction.Remove:
                    // Remove all items to be deleted from persisted items
                    foreach (EntityGroup group in e.OldItems)
                    {
                        persistedItems.Remove(group.Title);
                        deletedItems.Add(group.Title);
                        appGlobals.RefreshCurrentPanelOnReturn = true;
                    }
                    break;
            }
        }

        public override void PanelLoad()
        {
            NetworkPanelLoadWrapper(() => LoadAsync());
        }

        public override void PanelRefresh()
        {
            NetworkPanelRefreshWrapper(() => LoadAsync(NetworkOptions.BypassCache));
        }

        private async Task LoadAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            // Load filtered items
            ObservableCollection<EntityGroup> filtered = new ObservableCollection<EntityGroup>();

            IEnumerable<EntityListPanel> panels = await allEntitiesProvider.GetItems(networkOptions);
            foreach (EntityListPanel panel in panels)
            {
                // Each panel is realized before its Title, Items, ReadMore and QueryString are
                // read.
                panel.Realize();
                // The query string is wrapped as a relative Uri, and that constructor throws if
                // the string is null or an absolute URI.
                ITileManager tileManager = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri>("GroupedEntityListPanels", panel.Title, new Uri(panel.QueryString, UriKind.Relative));
                filtered.Add(new EntityGroup(panel.Title, panel.Items, panel.ReadMore, tileManager, false));
            }
            // FilteredItems is published before the second request, so the full list can show
            // while the saved groups are still loading.
            this.FilteredItems = filtered;

            // Load selected items
            ObservableCollection<EntityGroup> selected = new ObservableCollection<EntityGroup>();

            // Get persisted items from custom provider
            IEnumerable<EntityListPanel> persistedPanels = await persistedEntitiesProvider.GetItems(networkOptions);
            persistedItems.Clear();
            deletedItems.Clear();
            foreach (EntityListPanel panel in persistedPanels)
            {
                panel.Realize();
                ITileManager tileManager = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri>("GroupedEntityListPanels", panel.Title, new Uri(panel.QueryString, UriKind.Relative));
                selected.Add(new EntityGroup(panel.Title, panel.Items, panel.ReadMore, tileManager, false));
                // The lists are cleared before this loop, so a refresh rebuilds them from the
                // saved titles.
                persistedItems.Add(panel.Title);
            }

            // Identify items that need to be deleted since they were already pinned to start but, 
            // current entity choices have deselected them
            foreach (EntityGroup filteredGroup in filtered)
            {
                // Contains uses EntityGroup's equality; both loops create new instances, so a
                // match depends on how EntityGroup defines equality. For example, with all groups
                // A, B, C and saved A, titles B and C are marked deleted.
                if (!selected.Contains(filteredGroup))
                {
                    this.deletedItems.Add(filteredGroup.Title);
                }
            }
            this.SelectedItems = selected;

            // Listen to change events on selected items
            this.SelectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
        }


        /// <summary>
        /// The stored list is read before it is overwritten, because it is what shows which deleted
        /// titles were pinned.
        /// </summary>
        public void PersistItems()
        {
            // This local string shadows the field of the same name, so the field is reached as
            // this.persistedItems below.
            string persistedItems = settingsManager.GetEntityValue(EntityTypes.newsCluster);
            string[] allItems = ValmeTec.Phone.Common.Settings.Settings.GetItemsFromCollection(persistedItems);

            string persistedCollection = Phone.Common.Settings.Settings.GetCollectionFromItems(this.persistedItems);
            settingsManager.SetEntityValue(EntityTypes.newsCluster, persistedCollection, null);

            string deletedCollection = Phone.Common.Settings.Settings.GetCollectionFromItems(this.deletedItems);
            settingsManager.SetEntityValue(EntityTypes.deletedNewsCluster, deletedCollection, null);

            // Unpin removed pages from start
            foreach (string removePage in this.deletedItems)
            {
                bool isPinned = false;
                foreach (string pinnedPage in allItems)
                {
                    // The match ignores case, so a stored "sports" counts as pinned for a deleted
                    // "Sports".
                    if (pinnedPage.Equals(removePage, StringComparison.OrdinalIgnoreCase))
                    {
                        // Curr page is pinned. This needs to be unpinned
                        isPinned = true;
                        break;
                    }
                }

                if (isPinned)
                {
                    // Unpin from start
                    EntityGroup entityGroup = null;
                    // FilteredItems must already be loaded; if it is still null, this loop throws.
                    foreach (EntityGroup group in FilteredItems)
                    {
                        if (group.Title.Equals(removePage, StringComparison.OrdinalIgnoreCase))
                        {
                            entityGroup = group;
                            break;
                        }
                    }

                    // Groups with no tile manager are skipped, so no unpin is tried for them.
                    if ((entityGroup != null) && (entityGroup.TileManager != null))
                    {
                        entityGroup.TileManager.UnpinPage();
                    }
                }
            }
        }
    }
}

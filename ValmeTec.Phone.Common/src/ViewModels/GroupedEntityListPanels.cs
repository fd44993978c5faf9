/*
 * Loads EntityListPanel items from the provider and wraps each one in an EntityGroup. Each group
 * gets a tile manager when one is registered, plus context-menu handlers, and an ad item can be
 * added to one panel. Reorder mode drives the enabled state of the app bar commands. Pin, unpin
 * and delete act on SelectedItem, and leaving reorder mode or deleting a group writes the current
 * group titles, in order, to the newsCluster setting. Realize and Virtualize load and clear the
 * groups, and the base class network wrappers run every load.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;

    using Microsoft.Phone.Shell;

    /// <summary>
    /// View model that contains a list of EntityListPanel items.
    /// </summary>
    public sealed class GroupedEntityListPanels : PanelBase, IVirtualized, IReorderablePanel
    {
        /// <summary>
        /// LoadAsync replaces this collection as a whole rather than adding to it, while
        /// PanelRefresh and Virtualize clear it in place.
        /// </summary>
        private ObservableCollection<EntityGroup> entityGroups;
        private bool isReorderEnabled;
        private ApplicationBarMode appBarMode;
        private bool isContextMenuEnabled;
        /// <summary>
        /// Queried again on every load through GetItems, with the NetworkOptions chosen by
        /// PanelLoad or PanelRefresh.
        /// </summary>
        private IItemsProvider<EntityListPanel> provider;
        private ISettingsManager settingsManager;
        private INavigationService navigation;
        /// <summary>
        /// Set only in the constructor; when false, LoadAsync skips InjectAdsAsync entirely.
        /// </summary>
        private bool isAdEnabled;
        private string adContext;

        /// <summary>
        /// Virtualize panels
        /// </summary>
        public bool IsVirtualized { get; set; }

        /// <summary>
        /// Create GroupedEntityListPanels obj
        /// </summary>
        /// <param name="provider">Provider</param>
        /// <param name="title">Title</param>
        /// <param name="isAdsEnabled">flag to enable ads</param>
        /// <param name="adContext">context for ad</param>
        /// <returns>GroupedEntityListPanels obj</returns>
        public static GroupedEntityListPanels Create(IItemsProvider<EntityListPanel> provider, string title, bool isAdsEnabled = false, string adContext = null, bool isContextMenuEnabled = false)
        {
            // The groups come from the container, which receives the provider, title, ad flag, ad
            // context and context-menu flag as resolve arguments.
            return ApplicationService.Container.Resolve<GroupedEntityListPanels, IItemsProvider<EntityListPanel>, string, bool, string, bool>(provider, title, isAdsEnabled, adContext, isContextMenuEnabled);
        }

        /// <summary>
        /// Gets or sets a list of EntityGroup items.
        /// </summary>
        public ObservableCollection<EntityGroup> EntityGroups
        {
            get { return this.entityGroups; }
            set { this.SetProperty(ref this.entityGroups, value); }
        }

        /// <summary>
        /// gets or sets the reorder mode value
        /// </summary>
        public bool IsReorderEnabled
        {
            get
            {
                return this.isReorderEnabled;
            }

            set
            {
                // The guard stops endless recursion: ReorderModeChanged assigns this property
                // again, and the second assignment sees an equal value and returns without calling
                // back.
                if (this.isReorderEnabled != value)
                {
                    this.SetProperty(ref this.isReorderEnabled, value);
                    this.ReorderModeChanged(value);
                }
            }
        }

        public ApplicationBarMode AppBarMode
        {
            get { return this.appBarMode; }
            set { this.SetProperty(ref this.appBarMode, value); }
        }

        public bool IsContextMenuEnabled
        {
            get { return this.isContextMenuEnabled; }
            set { this.SetProperty(ref this.isContextMenuEnabled, value); }
        }

        /// <summary>
        /// Backing store for SelectedItem; it raises no change notification.
        /// </summary>
        private EntityGroup selectedItem { get; set; }

        public EntityGroup SelectedItem
        {
            get { return this.selectedItem; }
            // Command states change here only in reorder mode; outside it, ReorderModeChanged has
            // already disabled pin, unpin and delete. A selected group with no tile manager
            // disables all three, so such a group cannot be deleted from the app bar either.
            set
            {
                this.selectedItem = value;
                if (this.selectedItem != null && this.IsReorderEnabled)
                {
                    if (this.selectedItem.TileManager != null)
                    {
                        bool isPagePinned = this.selectedItem.TileManager.IsPagePinned();
                        this.UnpinAppBarCommand.CanExecuteValue = isPagePinned;
                        this.PinAppBarCommand.CanExecuteValue = !isPagePinned;
                        this.DeleteAppBarCommand.CanExecuteValue = true;
                    }
                    else
                    {
                        this.UnpinAppBarCommand.CanExecuteValue = false;
                        this.PinAppBarCommand.CanExecuteValue = false;
                        this.DeleteAppBarCommand.CanExecuteValue = false;
                    }
                }
            }
        }

        /// <summary>
        /// gets the command to toggle reorder mode
        /// </summary>
        public RelayCommand ToggleReorderMode { get; private set; }

        /// <summary>
        /// gets the command for reorder button in AppBar
        /// </summary>
        public DelegateExecuteCommand ReorderAppBarCommand { get; private set; }

        /// <summary>
        /// gets the command for add button in AppBar
        /// </summary>
        public DelegateExecuteCommand AddAppBarCommand { get; private set; }

        /// <summary>
        /// gets the command that changes the reorder mode
        /// </summary>
        public RelayCommand<bool> ReorderModeChangedCommand { get; private set; }

        /// <summary>
        /// gets the command for delete button in AppBar
        /// </summary>
        public DelegateExecuteCommand DeleteAppBarCommand { get; private set; }

        /// <summary>
        /// Gets command to Pin the Channel
        /// </summary>
        public DelegateExecuteCommand PinAppBarCommand { get; private set; }

        /// <summary>
        /// Gets command to remove from the Pin
        /// </summary>
        public DelegateExecuteCommand UnpinAppBarCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the GroupedEntityListPanels class.
        /// </summary>
        /// <param name="provider">Data items provider.</param>
        /// <param name="title">Page title.</param>
        /// <param name="isAdEnabled">Detarmine if ads is enabled.</param>
        /// <param name="adContext">ad context either news(optional value)</param>
        public GroupedEntityListPanels(IItemsProvider<EntityListPanel> provider, string title, bool isAdEnabled = false, string adContext = null, string id = null, bool isContextMenuEnabled = false)
            : base(true)
        {
            // Starts virtualized; Realize clears the flag once a load has been started.
            this.IsVirtualized = true;

            this.provider = provider;
            this.settingsManager = ApplicationService.Container.Resolve<ISettingsManager>();
            this.navigation = ApplicationService.Container.Resolve<INavigationService>();

            this.Title = title;
            this.EntityGroups = new ObservableCollection<EntityGroup>();
            // The field is already false, so the setter's guard skips ReorderModeChanged here.
            // This matters because the commands that method touches are only created further down.
            this.IsReorderEnabled = false;
            this.isAdEnabled = isAdEnabled;
            this.adContext = adContext;

            // Instantiate commands
            this.ToggleReorderMode = new RelayCommand(s => this.ToggleReorder());
            // Reorder and Add stay disabled until LoadAsync has fetched data.
            this.ReorderAppBarCommand = new DelegateExecuteCommand(this.AppBarReorder_Click);
            this.ReorderAppBarCommand.CanExecuteValue = false;
            this.AddAppBarCommand = new DelegateExecuteCommand(this.AppBarAdd_Click);
            this.AddAppBarCommand.CanExecuteValue = false;
            // Lets the view set the mode directly with a bool instead of toggling it.
            this.ReorderModeChangedCommand = new RelayCommand<bool>(this.ReorderModeChanged);
            this.DeleteAppBarCommand = new DelegateExecuteCommand(this.AppBarDelete_Click);
            this.DeleteAppBarCommand.CanExecuteValue = false;
            // Minimized is the app bar state that matches reorder mode being off.
            this.AppBarMode = ApplicationBarMode.Minimized;

            // The lambdas read SelectedItem when they execute, not when they are built, so they
            // always act on the current selection.
            this.PinAppBarCommand = new DelegateExecuteCommand(() => this.PinItemMethod(this.SelectedItem));
            this.UnpinAppBarCommand = new DelegateExecuteCommand(() => this.UnpinItemMethod(this.SelectedItem));
            this.PinAppBarCommand.CanExecuteValue = false;
            this.UnpinAppBarCommand.CanExecuteValue = false;
            this.IsContextMenuEnabled = isContextMenuEnabled;
            this.Id = id;
        }

        /// <summary>
        /// The group and the buttons change only when UnpinPage reports success. The app bar swap
        /// applies only in reorder mode; context-menu calls outside it update just the group's pin
        /// state.
        /// </summary>
        private void UnpinItemMethod(EntityGroup group)
        {
            if (group != null && group.TileManager != null)
            {
                if (group.TileManager.UnpinPage())
                {
                    group.UpdatePinState(false);
                    if (this.IsReorderEnabled)
                    {
                        this.UnpinAppBarCommand.CanExecuteValue = false;
                        this.PinAppBarCommand.CanExecuteValue = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors UnpinItemMethod: a group is marked pinned only when PinPage returns true, and
        /// the Pin/Unpin buttons swap only in reorder mode.
        /// </summary>
        private void PinItemMethod(EntityGroup group)
        {
            if (group != null)
            {
                if (group.TileManager != null)
                {
                    if (group.TileManager.PinPage())
                    {
                        group.UpdatePinState(true);
                        if (this.IsReorderEnabled)
                        {
                            this.UnpinAppBarCommand.CanExecuteValue = true;
                            this.PinAppBarCommand.CanExecuteValue = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects a non-null group, which AppBarDelete_Click checks before calling. The tile is
        /// unpinned first and its result is ignored, so a failed unpin still deletes the group.
        /// </summary>
        private void DeleteItemMethod(EntityGroup item)
        {
            if (item.TileManager != null)
            {
                item.TileManager.UnpinPage();
            }

            // The deleted list is stored as one string. For example, a stored list of A and B
            // becomes A, B, C after deleting C, with no check for a title that is already there.
            string deletedItemsKey = this.settingsManager.GetEntityValue(EntityTypes.deletedNewsCluster);
            List<string> existingDeletedItems = new List<string>(Settings.GetItemsFromCollection(deletedItemsKey));
            existingDeletedItems.Add(item.Title);

            string deletedItemsValues = Settings.GetCollectionFromItems(existingDeletedItems);
            this.settingsManager.SetEntityValue(EntityTypes.deletedNewsCluster, deletedItemsValues);

            // Logic to delete item in the collection         
            this.EntityGroups.Remove(item);
            // Removing the group changes the saved order, so the remaining titles are written back
            // to newsCluster.
            this.PersistItems();
        }

        /// <summary>
        /// An ordinary load allows cached data (NetworkOptions.None).
        /// </summary>
        public override void PanelLoad()
        {
            this.NetworkPanelLoadWrapper(() => 
                this.LoadAsync(NetworkOptions.None));
        }

        /// <summary>
        /// Clearing first empties the view while the load runs, and BypassCache forces fresh data.
        /// </summary>
        public override void PanelRefresh()
        {
            this.EntityGroups.Clear();

            this.NetworkPanelRefreshWrapper(() =>
                this.LoadAsync(NetworkOptions.BypassCache));
        }

        /// <summary>
        /// Leaving reorder mode before suspending runs ReorderModeChanged(false), which persists
        /// the current order.
        /// </summary>
        public override void OnSuspend()
        {
            if (this.IsReorderEnabled)
            {
                this.ToggleReorder();
            }

            base.OnSuspend();
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Panel is being loaded, no need for virtualization")]
        private async Task LoadAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            ObservableCollection<EntityGroup> groups = new ObservableCollection<EntityGroup>();

            IEnumerable<EntityListPanel> panels = await this.provider.GetItems(networkOptions);

            // Ensure panels are realized.
            foreach (EntityListPanel panel in panels)
            {
                panel.Realize();
            }

            // Inject ads after panels are realized.
            if (this.isAdEnabled)
            {
                panels = await this.InjectAdsAsync(panels, networkOptions);
            }

            foreach (EntityListPanel panel in panels)
            {
                // This may yield null when no named tile manager is registered; the group then
                // offers no pin, unpin or delete. The tile is keyed by the panel title and its
                // query string as a relative Uri.
                ITileManager tm = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri>("GroupedEntityListPanels", panel.Title, new Uri(panel.QueryString, UriKind.Relative));
                EntityGroup group = new EntityGroup(panel.Title, panel.Items, panel.ReadMore, tm, this.IsContextMenuEnabled);
                // Each group gets its own map, so its context-menu actions run the same delete,
                // pin and unpin logic as the app bar buttons.
                Dictionary<string, Action<EntityGroup>> commands = new Dictionary<string, Action<EntityGroup>>()
                {
                    { "Delete", this.DeleteItemMethod },
                    { "Pin", this.PinItemMethod },
                    { "UnPin", this.UnpinItemMethod }
                };

                group.SetContextMenuCommands(commands);    

                groups.Add(group);
            }

            this.EntityGroups = groups;

            // Set CanExecute value of command based on fetched results
            this.ReorderAppBarCommand.CanExecuteValue = !this.IsReorderEnabled && this.EntityGroups != null && this.EntityGroups.Count != 0;
            // Add is offered unless reorder mode is on. The line above offers Reorder only when
            // groups exist: an empty provider result leaves Reorder disabled but Add enabled.
            this.AddAppBarCommand.CanExecuteValue = !this.IsReorderEnabled;
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Panel is being loaded, no need for virtualization")]
        private async Task<IEnumerable<EntityListPanel>> InjectAdsAsync(IEnumerable<EntityListPanel> panels, NetworkOptions networkOptions = NetworkOptions.None)
        {
            // Any exception from resolving the ad service or fetching the ad is swallowed, and the
            // untouched panels are returned. Panels are also returned unchanged when the service
            // reports ads disabled.
            try
            {
                var adService = ApplicationService.Container.Resolve<IAdService>();
                if (adService.IsAdsEnabled())
                {
                    var ad = await adService.GetAdAsync(AdContext.Cluster, networkOptions, this.adContext);
                    // Copied into a list so that a panel can be picked by index.
                    List<EntityListPanel> entityListPanels = new List<EntityListPanel>(panels);
                    if (ad != null)
                    {
                        // The ad position is clamped into the valid index range. With 3 panels,
                        // Position 7 becomes 2 and -1 becomes 0. With no panels it becomes 0, the
                        // index throws, and the catch returns the original panels.
                        int adPosition = ad.Position > entityListPanels.Count - 1 ? entityListPanels.Count - 1 : ad.Position;
                        adPosition = adPosition < 0 ? 0 : adPosition;

                        var entityModel = new EntityModel();
                        entityModel.Data = ad;
                        entityModel.Type = EntityType.Ad;

                        // The ad is wrapped as an EntityModel of type Ad, resolved into an
                        // EntityViewModel, and appended to the end of the chosen panel's Items.
                        entityListPanels[adPosition].Items.Add(ApplicationService.Container.Resolve<EntityViewModel, EntityModel>(entityModel));
                    }

                    return entityListPanels;
                }
            }
            catch
            {
            }

            return panels;
        }

        /// <summary>
        /// PanelLoad returns without waiting for the load, so IsVirtualized is cleared while the
        /// groups may still be loading.
        /// </summary>
        public void Realize()
        {
            this.PanelLoad();
            this.IsVirtualized = false;
        }

        /// <summary>
        /// Drops all groups; a later Realize fetches them again from the provider.
        /// </summary>
        public void Virtualize()
        {
            this.EntityGroups.Clear();
            this.IsVirtualized = true;
        }

        /// <summary>
        /// Does no prefetching and returns null, not a completed Task.
        /// </summary>
        public System.Threading.Tasks.Task Prefetch()
        {
            return null;
        }

        private void ToggleReorder()
        {
            this.ReorderModeChanged(!this.IsReorderEnabled);
        }

        /// <summary>
        /// Writes the titles of the current groups, in their present order, to newsCluster. A
        /// "Reorder" user action is logged on every call, including calls made after a delete.
        /// </summary>
        private void PersistItems()
        {
            IEnumerable<string> titles = this.EntityGroups.Select(i => i.Title);
            string persistItems = Settings.GetCollectionFromItems(titles);
            this.settingsManager.SetEntityValue(EntityTypes.newsCluster, persistItems);
            ApplicationService.InstrumentationService.LogUserAction(null, "Headlines", "Reorder");
        }

        /// <summary>
        /// Entering reorder mode disables Add, sets Pin/Unpin/Delete from the selection and expands
        /// the app bar. Leaving it persists the order, disables Pin/Unpin/Delete, enables Add and
        /// minimizes the bar. Reorder itself is enabled only outside the mode and when at least one
        /// group exists.
        /// </summary>
        private void ReorderModeChanged(bool reorderEnabled)
        {
            this.IsReorderEnabled = reorderEnabled;

            // Update Reorder command's CanExecute value
            this.ReorderAppBarCommand.CanExecuteValue = !this.IsReorderEnabled && this.EntityGroups != null && this.EntityGroups.Count > 0;

            // Persist changes once reorder mode is toggled off
            if (!this.IsReorderEnabled)
            {
                this.PersistItems();
            }

            if (this.IsReorderEnabled)
            {
                this.AddAppBarCommand.CanExecuteValue = false;
                if (this.SelectedItem != null && this.SelectedItem.TileManager != null)
                {
                    bool isPagePinned = this.SelectedItem.TileManager.IsPagePinned();
                    this.UnpinAppBarCommand.CanExecuteValue = isPagePinned;
                    this.PinAppBarCommand.CanExecuteValue = !isPagePinned;
                    this.DeleteAppBarCommand.CanExecuteValue = true;
                }
                else
                {
                    this.UnpinAppBarCommand.CanExecuteValue = false;
                    this.PinAppBarCommand.CanExecuteValue = false;
                    this.DeleteAppBarCommand.CanExecuteValue = false;
                }

                this.AppBarMode = ApplicationBarMode.Default;
            }
            else
            {
                this.DeleteAppBarCommand.CanExecuteValue = false;
                this.UnpinAppBarCommand.CanExecuteValue = false;
                this.PinAppBarCommand.CanExecuteValue = false;
                this.AddAppBarCommand.CanExecuteValue = true;
                this.AppBarMode = ApplicationBarMode.Minimized;
            }
        }

        /// <summary>
        /// Goes through ToggleReorderMode, so the button and the command share one toggle path.
        /// </summary>
        private void AppBarReorder_Click()
        {
            this.ToggleReorderMode.Execute(null);
        }

        /// <summary>
        /// The edit page URL is filled in with the market override before navigating; "AppBar" is
        /// the source label passed along with it.
        /// </summary>
        private void AppBarAdd_Click()
        {
            string marketParam = GlobalizationUtils.GetCMSMarketOverride();
            string url = string.Format(
                UrlUtils.NewsClusterEditPageUrl,
                marketParam);
            this.navigation.Navigate(url, "AppBar");
        }

        private void AppBarDelete_Click()
        {
            // Deleting does nothing when there is no selection.
            if (this.SelectedItem != null)
            {
                this.DeleteItemMethod(this.SelectedItem);
            }
        }       
    }
}

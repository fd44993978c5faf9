/*
 * Shows the user's chosen sources as an editable list and saves it whenever it changes. Items
 * arrive from the provider through the ItemsPanel base; GetItemViewModel wraps each SourceModel
 * and gives it delete, pin and unpin actions. Any add, remove, replace or move in Items writes the
 * whole ordered list through SettingsManager. App bar commands start disabled, become available
 * after ItemsFetched, and are switched by ReorderModeChanged and the Selection setter: in reorder
 * mode pin, unpin and delete act on Selection while add and search are off. Pinning goes through
 * TileManager; deleting also removes a matching start tile.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SourceListPanel : ItemsPanel<SourceViewModel, SourceModel>, IReorderablePanel
    {
        /// <summary>
        /// Resolved once in the constructor; search and add navigate through it.
        /// </summary>
        private INavigationService navigation;
        private bool isReorderEnabled;
        /// <summary>
        /// Backing field of Selection; ReorderModeChanged reads it directly for its null check.
        /// </summary>
        private SourceViewModel selection;

        #region Public Properties

        public ISettingsManager SettingsManager { get; private set; }
        public RelayCommand<SourceViewModel> TouchItem { get; private set; }
        public DelegateExecuteCommand ReorderAppBarCommand { get; private set; }
        public DelegateExecuteCommand AddAppBarCommand { get; private set; }
        public DelegateExecuteCommand SearchAppBarCommand { get; private set; }
        public DelegateExecuteCommand DeleteAppBarCommand { get; private set; }
        /// <summary>
        /// Takes the new reorder state and recomputes every app bar button through
        /// ReorderModeChanged.
        /// </summary>
        public RelayCommand<bool> ReorderModeChangedCommand { get; private set; }
        public DelegateExecuteCommand PinAppBarCommand { get; private set; }
        public DelegateExecuteCommand UnpinAppBarCommand { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Every app bar command is created disabled; ItemsFetched and reorder changes enable them
        /// later.
        /// </summary>
        internal SourceListPanel(IItemsProvider<SourceModel> provider, ISettingsManager settingsManager, string title)
            : base(provider)
        {
            navigation = ApplicationService.Container.Resolve<INavigationService>();
            SettingsManager = settingsManager;
            Title = title;
            ReorderAppBarCommand = new DelegateExecuteCommand(AppBarReorder_Click);
            ReorderAppBarCommand.CanExecuteValue = false;
            AddAppBarCommand = new DelegateExecuteCommand(AppBarAdd_Click);
            AddAppBarCommand.CanExecuteValue = false;
            SearchAppBarCommand = new DelegateExecuteCommand(AppBarSearch_Click);
            SearchAppBarCommand.CanExecuteValue = false;
            DeleteAppBarCommand = new DelegateExecuteCommand(AppBarDelete_Click);
            DeleteAppBarCommand.CanExecuteValue = false;
            ReorderModeChangedCommand = new RelayCommand<bool>(ReorderModeChanged);
            // The lambdas read Selection when the button is pressed, not when the command is
            // built.
            PinAppBarCommand = new DelegateExecuteCommand(() => { this.PinItemMethod(this.Selection); });
            UnpinAppBarCommand = new DelegateExecuteCommand(() => { this.UnpinItemMethod(this.Selection); });
            PinAppBarCommand.CanExecuteValue = false;
            UnpinAppBarCommand.CanExecuteValue = false;
        }

        #endregion

        #region ItemsPanel Overrides

        /// <summary>
        /// Each item gets a map from menu name to this panel's methods, so a context menu action on
        /// an item runs the same code as the matching app bar button.
        /// </summary>
        protected override SourceViewModel GetItemViewModel(SourceModel item)
        {
            SourceViewModel itemModel = ApplicationService.Container.Resolve<SourceViewModel, SourceModel>(item);
            itemModel.SetContextMenuCommands(new Dictionary<string, Action<SourceViewModel>>()
            {
                {"Delete", DeleteItemMethod},
                {"Pin", PinItemMethod},
                {"UnPin", UnpinItemMethod}
            });
            return itemModel;
        }

        /// <summary>
        /// Reset is not handled, so only add, remove, replace and move save. For example, removing
        /// the last item saves an empty list, leaves reorder mode and sets NoResults.
        /// </summary>
        protected override void OnCollectionChangedOverride(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    SaveSelection();
                    State = Items.Count > 0 ? PanelState.Ready : PanelState.NoResults;
                    break;
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously. Reorder is offered only outside reorder
        /// mode and with at least one item; add and search are offered only outside reorder mode.
        /// </summary>
        protected async override Task ItemsFetched()
        {
            ReorderAppBarCommand.CanExecuteValue = !IsReorderEnabled && Items != null && Items.Count > 0;
            AddAppBarCommand.CanExecuteValue = !IsReorderEnabled;
            SearchAppBarCommand.CanExecuteValue = !IsReorderEnabled;
            State = Items.Count > 0 ? PanelState.Ready : PanelState.NoResults;
        }

        /// <summary>
        /// Builds the ordered id list and an id-to-JSON map of each Source from Items, so the saved
        /// order is the current list order. Ids must be unique, since a repeated id makes
        /// Dictionary.Add throw before anything is stored.
        /// </summary>
        private void SaveSelection()
        {
            var selectedSources = new Dictionary<string, string>();
            var selectionIds = new List<string>();
            foreach (var viewModel in Items)
            {
                selectedSources.Add(viewModel.Id, JsonConvert.SerializeObject(viewModel.Source));
                selectionIds.Add(viewModel.Id);
            }

            string selectionValue = Settings.GetCollectionFromItems(selectionIds);
            SettingsManager.SetEntityValue(EntityTypes.source, selectionValue, selectedSources);

            // An empty list cannot be reordered, so reorder mode is turned off and the buttons go
            // back to their add-and-search state.
            if(Items.Count == 0)
            {
                this.ReorderModeChanged(false);
                State = PanelState.NoResults;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads with default network options whenever the page is returned to.
        /// </summary>
        public override void OnReturn()
        {
            GetItems(NetworkOptions.None);
        }

        public override void OnResume()
        {
            GetItems(NetworkOptions.None);
        }
        #endregion

        #region App Bar Button Handlers
        /// <summary>
        /// Sets the flag, then recomputes all buttons. Entering with a pinned item selected turns
        /// unpin and delete on and pin, add and search off; with no selection, those three are off
        /// too. Leaving turns only add and search on, plus reorder when items exist.
        /// </summary>
        private void ReorderModeChanged(bool reorderEnabled)
        {
            IsReorderEnabled = reorderEnabled;
            ReorderAppBarCommand.CanExecuteValue = !IsReorderEnabled && Items != null && Items.Count > 0;
            if (IsReorderEnabled)
            {
                AddAppBarCommand.CanExecuteValue = false;
                SearchAppBarCommand.CanExecuteValue = false;
                if (selection != null)
                {
                    var selectionPinned = Selection.IsSourcePinned();
                    UnpinAppBarCommand.CanExecuteValue = selectionPinned;
                    PinAppBarCommand.CanExecuteValue = !selectionPinned;
                    DeleteAppBarCommand.CanExecuteValue = true;
                }
                else
                {
                    UnpinAppBarCommand.CanExecuteValue = false;
                    PinAppBarCommand.CanExecuteValue = false;
                    DeleteAppBarCommand.CanExecuteValue = false;
                }
            }
            else
            {
                UnpinAppBarCommand.CanExecuteValue = false;
                PinAppBarCommand.CanExecuteValue = false;
                AddAppBarCommand.CanExecuteValue = true;
                SearchAppBarCommand.CanExecuteValue = true;
                DeleteAppBarCommand.CanExecuteValue = false;
            }
        }

        void AppBarSearch_Click()
        {
            // String.Format writes the enum's name, so the search page receives the lower-case
            // mode search or add.
            var searchUrl = String.Format(UrlUtils.SourcesSearchPageUrl, SearchMode.search);
            this.navigation.Navigate(searchUrl);
        }

        void AppBarAdd_Click()
        {
            var searchUrl = String.Format(UrlUtils.SourcesSearchPageUrl, SearchMode.add);
            // Opens the same page in add mode, with its own navigation context string.
            this.navigation.Navigate(searchUrl, "/Add Source");
        }

        void AppBarDelete_Click()
        {
            this.DeleteItemMethod(this.Selection);
        }

        /// <summary>
        /// Sets only the flag; button states change in ReorderModeChanged, not here.
        /// </summary>
        void AppBarReorder_Click()
        {
            this.IsReorderEnabled = true;
        }

        /// <summary>
        /// Null is ignored. Removing from Items is the change OnCollectionChangedOverride saves;
        /// then the first live tile whose navigation URI equals the item's query string, ignoring
        /// case, is deleted.
        /// </summary>
        void DeleteItemMethod(SourceViewModel item)
        {
            if(item != null)
            {
                Items.Remove(item);
                ShellTile tile = ShellTile.ActiveTiles.FirstOrDefault(x => string.Compare(x.NavigationUri.ToString(), item.QueryString, StringComparison.OrdinalIgnoreCase) == 0);
                if (tile != null)
                {
                    tile.Delete();
                }
            }
        }

        /// <summary>
        /// Pins a tile for the item's query string with the bundled source logos, marks the item
        /// pinned and, in reorder mode, switches the buttons so only unpin is offered.
        /// </summary>
        void PinItemMethod(SourceViewModel item)
        {
            if (item != null)
            {
                var tileManager = new TileManager(item.DisplayName, new Uri(item.QueryString, UriKind.RelativeOrAbsolute),
                new Uri("Assets/Logos/Source_110.png", UriKind.Relative),
                new Uri("Assets/Logos/Source_202.png", UriKind.Relative));
                tileManager.PinPage();
                item.UpdatePinState(true);
                if (IsReorderEnabled)
                {
                    UnpinAppBarCommand.CanExecuteValue = true;
                    PinAppBarCommand.CanExecuteValue = false;
                }
            }
        }

        /// <summary>
        /// Mirror of PinItemMethod: removes the tile, marks the item unpinned and, in reorder mode,
        /// offers only pin.
        /// </summary>
        void UnpinItemMethod(SourceViewModel item)
        {
            if (item != null)
            {
                var tileManager = new TileManager(item.DisplayName, new Uri(item.QueryString, UriKind.RelativeOrAbsolute),
                new Uri("Assets/Logos/Source_110.png", UriKind.Relative),
                new Uri("Assets/Logos/Source_202.png", UriKind.Relative));
                tileManager.UnpinPage();
                item.UpdatePinState(false);
                if (IsReorderEnabled)
                {
                    UnpinAppBarCommand.CanExecuteValue = false;
                    PinAppBarCommand.CanExecuteValue = true;
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether reordering is enabled on the items.
        /// </summary>
        public bool IsReorderEnabled
        {
            get
            {
                return this.isReorderEnabled;
            }

            set
            {
                this.SetProperty(ref this.isReorderEnabled, value, "IsReorderEnabled");
            }
        }

        /// <summary>
        /// Unlike ReorderModeChanged, the setter never enables add or search.
        /// </summary>
        public SourceViewModel Selection
        {
            get
            {
                return selection;
            }
            // Changing the selection re-evaluates pin, unpin and delete only in reorder mode. A null
            // selection leaves the previous button states as they were.
            set
            {
                selection = value;
                if(this.selection != null && this.IsReorderEnabled)
                {
                    var pinned = selection.IsSourcePinned();
                    UnpinAppBarCommand.CanExecuteValue = pinned;
                    PinAppBarCommand.CanExecuteValue = !pinned;
                    DeleteAppBarCommand.CanExecuteValue = true;
                }
            }
        }
        #endregion

    }
}

namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.SelectionManagers;
    using ValmeTec.Phone.Common.Utils;
    /// <summary>
    /// Save/cancel selection dialog: lists queryable items, marks those already saved as selected,
    /// and on save replaces the stored selection with the identifiers of SelectedItems.
    /// </summary>
    public class SelectorItemsPanel : PanelBase
    {
        /// <summary>
        /// Queryable item provider
        /// </summary>
        protected IQueryableItemsProvider queryableItemsProvider;
        
        /// <summary>
        /// HashSet of SelectedItem Ids
        /// </summary>
        private HashSet<string> selectedIdSet;

        /// <summary>
        /// Gets selection manager
        /// </summary>
        protected ISelectionManager selectionManager { get; private set; }

        /// <summary>
        /// Gets the message service.
        /// </summary>
        protected IMessagingService messagingService { get; private set; }

        /// <summary>
        /// Gets the save command
        /// </summary>
        public RelayCommand Save { get; private set; }

        /// <summary>
        /// Gets the cancel command
        /// </summary>
        public RelayCommand Cancel { get; private set; }

        /// <summary>
        /// Gets HashSet of SelectedItem Ids
        /// </summary>
        private HashSet<string> SelectedIdSet
        {
            get
            {
                // Read from the selection manager once and cached, so later refreshes and filters
                // keep marking the selection stored when the panel opened, not edits made since.
                return this.selectedIdSet ?? (this.selectedIdSet = new HashSet<string>(this.selectionManager.GetSelection()));
            }
        }

        /// <summary>
        /// Gets item list
        /// </summary>
        public ObservableCollection<IIdentifierModel> Items { get; private set; }

        /// <summary>
        /// Gets or sets Selected item list
        /// </summary>
        public ObservableCollection<IIdentifierModel> SelectedItems { get; set; }

        /// <summary>
        /// Gets or sets filter text
        /// </summary>
        string filterText;
        public string FilterText
        {
            get
            {
                return this.filterText;
            }
            set
            {
                this.SetProperty(ref this.filterText, value);
                this.Filter();
            }
        }

        /// <summary>
        /// Initializes a new instance of the SelectorItemsPanel class. 
        /// </summary>
        /// <param name="provider">Queryable item provider</param>
        /// <param name="selectionManager">SelectionManager for save/cancel selection</param>
        public SelectorItemsPanel(IQueryableItemsProvider provider, ISelectionManager selectionManager, IMessagingService messagingService)
            : base(bindStateToProgress: true)
        {
            this.queryableItemsProvider = provider;
            this.selectionManager = selectionManager;
            this.messagingService = messagingService;
            this.Items = new ObservableCollection<IIdentifierModel>();
            this.SelectedItems = new ObservableCollection<IIdentifierModel>();
            // Items are loaded before the commands are created, so the collections must already
            // exist at this point.
            this.Load();
            this.Save = new RelayCommand(c => this.SaveSelection());
            this.Cancel = new RelayCommand(c => this.CancelSelection());
        }

        /// <summary>
        /// Controls panel refresh behavior.
        /// Subclass overrides this method to customize refresh behavior.
        /// </summary>
        public override void PanelRefresh()
        {
            this.Load(NetworkOptions.BypassCache);
        }

        /// <summary>
        /// Load Selection items
        /// </summary>
        /// <param name="networkOptions">Network Options</param>
        private void Load(NetworkOptions networkOptions = NetworkOptions.None)
        {
            this.State = PanelState.Loading;
            // Blocks on the provider task inside GetItems; any exception from it is caught there,
            // which sets the Error state.
            this.GetItems(this.queryableItemsProvider.GetItems(networkOptions));
            // Selection is reapplied after every reload because Items was cleared and rebuilt.
            this.SetSelectedItems();
            // Error set during GetItems is kept; otherwise an empty result shows NoResults, for
            // example zero items after a filter.
            this.State = this.State != PanelState.Error && this.Items.Count > 0 ? PanelState.Ready : PanelState.NoResults;
        }

        /// <summary>
        /// Filter selection items
        /// </summary>
        private void Filter()
        {
            this.State = PanelState.ReLoading;
            // Same flow as Load but with the filter text, using the ReLoading state so existing
            // content is kept visible.
            this.GetItems(this.queryableItemsProvider.GetFilteredItems(this.FilterText));
            this.SetSelectedItems();
            this.State = this.State != PanelState.Error && this.Items.Count > 0 ? PanelState.Ready : PanelState.NoResults;
        }

        /// <summary>
        /// Get all items
        /// </summary>
        /// <param name="itemsTask">The provider task that gives the items</param>
        protected void GetItems(Task<IEnumerable<IIdentifierModel>> itemsTask)
        {
            try
            {
                // A faulted task throws here, before the list is cleared.
                IEnumerable<object> items = itemsTask.Result;
                // Clearing first means a failure part way through leaves a partial list, and the
                // state becomes Error.
                this.Items.Clear();
                // Each element is cast to IIdentifierModel; an element of another type throws and
                // ends in the Error state.
                foreach (IIdentifierModel item in items)
                {
                    this.Items.Add(this.GetItemViewModel(item));
                }
            }
            catch (Exception ex)
            {
                this.panelLogger.LogInfo(ex.ToString());
                this.State = PanelState.Error;
            }
        }

        /// <summary>
        /// Create view model for the model.
        /// </summary>
        /// <param name="item">The model</param>
        /// <returns>The view model</returns>
        protected virtual IIdentifierModel GetItemViewModel(IIdentifierModel item)
        {
            return item;
        }

        /// <summary>
        /// Updates selected item in the panel when refresh happens.
        /// </summary>
        private void SetSelectedItems()
        {
            this.SelectedItems.Clear();
            // Matching is by identifier, so selection survives the items being replaced by new
            // instances on refresh.
            foreach (IIdentifierModel item in this.Items.Where(i => this.SelectedIdSet.Contains(i.Identifier)))
            {
                this.SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Saves the selection.
        /// </summary>
        private void SaveSelection()
        {
            // Only items visible in SelectedItems are saved, so a selection made while filtered
            // drops saved items hidden by the filter.
            this.selectionManager.SaveSelection(this.SelectedItems.Select(item => item.Identifier));
            // true tells the dialog owner the selection changed; cancel passes false and saves
            // nothing.
            this.messagingService.DismissDialog(true);
        }

        /// <summary>
        /// Cancels the selection.
        /// </summary>
        private void CancelSelection()
        {
            this.messagingService.DismissDialog(false);
        }
    }
}

namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.SelectionManagers;
    using ValmeTec.Phone.Common.Utils;
    /// <summary>
    /// Panel that shows only the items currently in the saved selection, or every item when nothing
    /// has been saved yet.
    /// </summary>
    public class SelectionItemsPanel : ItemsPanel<IIdentifierModel>
    {
        /// <summary>
        /// SelectionManager
        /// </summary>
        private ISelectionManager selectionManager;

        /// <summary>
        /// Gets add to selection command
        /// </summary>
        public RelayCommand AddToSelection { get; private set; }

        /// <summary>
        /// Gets remove from selection command
        /// </summary>
        public RelayCommand RemoveFromSelection { get; private set; }

        /// <summary>
        /// Initializes a new instance of the SelectionItemsPanel class. 
        /// </summary>
        /// <param name="provider">The items provider</param>
        /// <param name="selectionManager">Selection manager</param>
        public SelectionItemsPanel(IItemsProvider<IIdentifierModel> provider, ISelectionManager selectionManager)
        {
            this.itemsProvider = provider;
            this.selectionManager = selectionManager;
            // The saved identifiers go into a set so each item's membership test is a single
            // lookup.
            HashSet<string> selectedIdSet = new HashSet<string>(this.selectionManager.GetSelection());
            // An empty saved selection means show all items rather than none.
            if (!selectedIdSet.Any())
            {
                this.GetItems(i => true);
            }
            else
            {
                this.GetItems(i => selectedIdSet.Contains(i.Identifier));
            }
        }
    }
}

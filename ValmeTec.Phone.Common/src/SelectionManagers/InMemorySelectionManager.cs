using System.Collections.Generic;

namespace ValmeTec.Phone.Common.SelectionManagers
{
    /// <summary>
    /// Selection manager that holds selections in memory
    /// </summary>
    public sealed class InMemorySelectionManager : ISelectionManager
    {
        /// <summary>
        /// List of selected Ids
        /// </summary>
        private IEnumerable<string> selectedItemIdList;

        /// <summary>
        /// Constructor to create New instance of Selected List Manager
        /// </summary>
        public InMemorySelectionManager()
        {
            this.selectedItemIdList = new List<string>();
        }

        /// <summary>
        /// Constructor to create Instance of Selected List Manager with initial Id List
        /// </summary>
        /// <param name="initialSelectedIdList"></param>
        public InMemorySelectionManager(IEnumerable<string> initialSelectedIdList)
        {
            // The caller's sequence is kept by reference and a null argument is stored as is, so
            // GetSelection can return null here, unlike after SaveSelection.
            this.selectedItemIdList = initialSelectedIdList;
        }

        /// <summary>
        /// Returns the List of selected Ids
        /// </summary>
        /// <returns>Returns List of Selected Items</returns>
        public IEnumerable<string> GetSelection()
        {
            return this.selectedItemIdList;
        }

        /// <summary>
        /// Saves List of Selected Ids to Memory
        /// </summary>
        /// <param name="changedIdList">List of Selected Ids</param>
        public void SaveSelection(IEnumerable<string> changedIdList)
        {
            // A null list is replaced by an empty one so that a saved selection never reads back
            // as null.
            this.selectedItemIdList = changedIdList ?? new List<string>();
        }
    }
}

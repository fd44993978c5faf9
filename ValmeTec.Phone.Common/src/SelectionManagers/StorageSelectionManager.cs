using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace ValmeTec.Phone.Common.SelectionManagers
{
    /// <summary>
    /// Selection manager implementation for storing selections in isolated storage settings
    /// </summary>
    public sealed class StorageSelectionManager : ISelectionManager
    {
        /// <summary>
        /// Key under which the list is stored in Silverlight Storage
        /// </summary>
        private string storeKey;

        /// <summary>
        /// Constructor of StorageSelectionManager class
        /// </summary>
        /// <param name="storeKey"></param>
        public StorageSelectionManager(string storeKey)
        {
            this.storeKey = storeKey;
        }

        /// <summary>
        /// Method to return the list of selected entities from Silverlight Storage
        /// </summary>
        /// <returns>Returns List of Selected Id's</returns>
        public IEnumerable<string> GetSelection()
        {
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(this.storeKey))
            {
                // A missing key gives a fresh empty list, never null.
                return new List<string>();
            }

            // The stored object is cast directly. A stored value that is not a string sequence
            // throws InvalidCastException, and a stored null is returned as null.
            return (IEnumerable<string>)IsolatedStorageSettings.ApplicationSettings[this.storeKey];
        }

        /// <summary>
        /// Method to save list of selected entities to Silverlight Storage
        /// </summary>
        /// <param name="datasourceIdList">List of Selected Id's</param>
        public void SaveSelection(IEnumerable<string> datasourceIdList)
        {
            // The sequence is stored as given, without copying. No Save call is made here, so it
            // reaches storage only when the application settings are saved.
            IsolatedStorageSettings.ApplicationSettings[this.storeKey] = datasourceIdList;
        }
    }
}

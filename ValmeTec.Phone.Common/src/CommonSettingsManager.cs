using System;
using System.Collections.Generic;
using System.Linq;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Manages common settings
    /// </summary>
    internal class CommonSettingsManager : ISettingsManager
    {
        AppPermissionSettings settingsStore;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settingsStore"></param>
        public CommonSettingsManager(AppPermissionSettings settingsStore)
        {
            if (settingsStore == null)
            {
                // Every member reads or writes through the store, so a missing store is rejected
                // up front.
                throw new ArgumentNullException("settingsStore");
            }
            this.settingsStore = settingsStore;
        }

        /// <summary>
        /// Check for entity(eg.pins) and item(eg.id) exist from Settings store
        /// </summary>
        /// <param name="id">Id - string format</param>
        /// <param name="type">EntityType: Pin, Cohort etc</param>
        /// <returns>True if the item is present</returns>
        public bool IsEntityAdded(string id, EntityTypes type)
        {
            string entityKey = Settings.Settings.GetEntitySettingKey(type);
            // A missing key yields an empty string, which skips the search and reports false.
            string entityJSList = settingsStore.GetValueOrDefault<string>(entityKey, string.Empty);

            if (!String.IsNullOrEmpty(entityJSList))
            {
                const StringComparison comp = StringComparison.OrdinalIgnoreCase;
                var availableEntityItems = Settings.Settings.GetItemsFromCollection(entityJSList);
                foreach (var item in availableEntityItems)
                {
                    // Ids match here ignoring case, e.g. "ABC" is found when "abc" is stored.
                    if (item.Equals(id, comp))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds an item to the service collection of the given entity
        /// </summary>
        /// <param name="id">Id of the item added e.g., Channel GUID</param>
        /// <param name="type">Enetity to which the item belongs to e.g., Pins/Cohorts/etc.go</param>
        /// <param name="entityMetadata">meta data for the given entity</param>
        /// <returns></returns>
        public bool AddItemToEntity(string id, EntityTypes type, string entityMetadata = null)
        {
            string entityKey = Settings.Settings.GetEntitySettingKey(type);
            string entityCollection = settingsStore.GetValueOrDefault<string>(entityKey, string.Empty);
            // If the id is already in the list, ignoring case, the list comes back unchanged but
            // is still written again.
            entityCollection = Settings.Settings.AddItemsToCollection(entityCollection, id);
            bool status = SetEntityValue(entityKey, entityCollection);

            // Metadata is written even when the id was already present, and null or empty metadata
            // deletes any existing metadata. The result reflects only the list write.
            SetEntityMetadata(id, type, entityMetadata);
            return status;
        }

        /// <summary>
        /// Removes an item from the entity service collection
        /// </summary>
        /// <param name="id">Id to be removed from service collection e.g., Channel GUID</param>
        /// <param name="type">The type of the item e.g., Pins/Cohorts/etc</param>
        /// <returns>True if the item is removed else false</returns>
        public bool RemoveItemFromEntity(string id, EntityTypes type)
        {
            string entityKey = Settings.Settings.GetEntitySettingKey(type);
            string entityCollection = settingsStore.GetValueOrDefault<string>(entityKey, string.Empty);
            entityCollection = Settings.Settings.RemoveItemsFromCollection(entityCollection, id);
            bool status = SetEntityValue(entityKey, entityCollection);
            // Metadata is removed whatever the list write returned.
            RemoveEntityMetadata(id, type);
            return status;
        }

        /// <summary>
        /// Gets the value for the entity from the store stores the string value of the items 
        /// separated by '$$'
        /// </summary>
        /// <param name="type">Entity e.g., Pins/cohorts/etc.go</param>
        /// <returns></returns>
        public string GetEntityValue(EntityTypes type)
        {
            string key = Settings.Settings.GetEntitySettingKey(type);
            string value = settingsStore.GetValueOrDefault<string>(key, string.Empty);
            return value;
        }

        /// <summary>
        /// Gets the value string for the given key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Returns Value string for the given key</returns>
        public string GetEntityValue(string key)
        {
            string value = settingsStore.GetValueOrDefault<string>(key, string.Empty);
            return value;
        }

        /// <summary>
        /// Sets the value for the given entity
        /// </summary>
        /// <param name="type">Entity e.g., Pins/cohorts/etc.go</param>
        /// <param name="value">string value that contains the items separated by '$$'</param>
        /// <param name="entityMetadataDict">
        /// Dictionary of id - metadata value for the item in the entity. 
        /// This metadata will be used in applicaiton for non service requests
        /// </param>
        /// <returns></returns>
        public bool SetEntityValue(EntityTypes type, string value, Dictionary<string, string> entityMetadataDict = null)
        {
            // remove metadata , only keep metadata for the pin in new list
            string entityKey = Settings.Settings.GetEntitySettingKey(type);
            // The current list is read before anything is written, so its items can be compared
            // with the new list.
            string currentPinList = GetEntityValue(type);
            string newPinList = value;

            // remove pin metadata if the pin is not exist in the new pin list            
            string[] pinList = Settings.Settings.GetItemsFromCollection(currentPinList);
            foreach (string channelGuid in pinList)
            {
                if (!newPinList.Contains(channelGuid))
                {
                    RemoveEntityMetadata(channelGuid, type);
                }
            }

            // set meta data for each pin 
            pinList = Settings.Settings.GetItemsFromCollection(newPinList);
            // Every item in the new list gets its metadata rewritten. An item with no entry in the
            // dictionary, or a null dictionary, loses its stored metadata, since null metadata
            // means delete.
            foreach (string channelGuid in pinList)
            {
                string pinMetadata = null;
                if (entityMetadataDict != null && entityMetadataDict.ContainsKey(channelGuid))
                {
                    pinMetadata = entityMetadataDict[channelGuid];
                }
                SetEntityMetadata(channelGuid, type, pinMetadata);
            }

            // The list itself is written last, and only this write decides the returned status.
            return SetEntityValue(entityKey, newPinList);
        }

        /// <summary>
        /// Gets the string value of metadata
        /// </summary>
        /// <param name="id">id of the entity item</param>
        /// <param name="type">Entity e.g., Pins/cohorts/etc.go</param>
        /// <returns>returns metadata string value of the entity item</returns>
        public string GetEntityMetadata(string id, EntityTypes type)
        {
            string key = Settings.Settings.GetEntityMetadataSettingKey(id, type);
            // Unlike the lists, a missing metadata key reads as null, not an empty string.
            string value = settingsStore.GetValueOrDefault<string>(key, null);
            return value;
        }

        /// <summary>
        /// Sets the value for the given entity metadata
        /// </summary>
        /// <param name="id">id of the entity item</param>
        /// <param name="type">Entity e.g., Pins/cohorts/etc.go</param>
        /// <param name="entityMetadata">string value of metadata of an entity item</param>
        /// <returns></returns>
        public bool SetEntityMetadata(string id, EntityTypes type, string entityMetadata)
        {
            string key = Settings.Settings.GetEntityMetadataSettingKey(id, type);
            // Null or empty metadata deletes the key instead of storing an empty value. The result
            // is true whatever Remove returns.
            if (string.IsNullOrEmpty(entityMetadata))
            {
                RemoveEntityMetadata(id, type);
                return true;
            }
            else
            {
                return SetEntityValue(key, entityMetadata);
            }
        }

        /// <summary>
        /// Delete the given entity item metadata
        /// </summary>
        /// <param name="id">id of the entity item</param>
        /// <param name="type">Entity e.g., Pins/cohorts/etc.go</param>
        public bool RemoveEntityMetadata(string id, EntityTypes type)
        {
            string key = Settings.Settings.GetEntityMetadataSettingKey(id, type);
            return settingsStore.Remove(key);
        }

        /// <summary>
        /// Sets the <paramref name="value"/> for the corresponding <paramref name="key"/>
        /// </summary>
        /// <param name="key">id of the entity item</param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetEntityValue(string key, object value)
        {
            bool status = settingsStore.AddOrUpdateValue(key, value);
            if (status == true)
            {
                // The store is saved only when AddOrUpdateValue returns true, so a false result
                // leaves the store unsaved.
                settingsStore.Save();
            }
            return status;
        }

        /// <summary>
        /// Check whether the given first RE pop has seen or not
        /// </summary>
        /// <param name="key">key string</param>
        /// <returns>returns true, if first run experience pop has not been seen, false otherwise</returns>
        public bool IsFRE(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                // An empty key counts as already seen, so no first-run popup is shown for it.
                return false;
            }

            // The key "news" is looked up as "FREDone_news". Any non-empty stored value means the
            // popup was seen.
            key = string.Format("FREDone_{0}", key);
            return string.IsNullOrEmpty(GetEntityValue(key));
        }

        /// <summary>
        /// Commit that the first run pop has already seen with given key
        /// </summary>
        /// <param name="key">key string</param>
        public void CommitFREDone(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                key = string.Format("FREDone_{0}", key);
                // IsFRE checks only that this value is non-empty, not that it equals "true". An
                // empty key is ignored, matching IsFRE.
                SetEntityValue(key, "true");
            }
        }
    }
}

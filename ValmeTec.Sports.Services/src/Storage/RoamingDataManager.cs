namespace ValmeTec.Sports.Services.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using ValmeTec.Sports.Services.TypeDefs;
    using ValmeTec.Sports.Services.Utilities;
    using Platform.Utilities;

    /// <summary>
    /// Singleton over IsolatedStorageSettings.ApplicationSettings. Each supported collection is one
    /// string value: JSON-serialized items joined by a NUL character, kept in insertion order.
    /// </summary>
    public sealed class RoamingDataManager
    {
        /// <summary>
        /// This character joins and splits the items, so a serialized item that contained it would
        /// split into two.
        /// </summary>
        private const char CollectionItemSeparator = (char)0x0;
        private readonly IsolatedStorageSettings appDataStore;
        private readonly Dictionary<string, Type> roamingCollectionsDictionary;
        private readonly IsolatedStorageSettings roamingSettingsContainer;
        private readonly IsolatedStorageSettings roamingCollectionsContainer;

        /// <summary>
        /// Lazy with the default mode creates the instance only once, even when threads race on
        /// first access.
        /// </summary>
        private static readonly Lazy<RoamingDataManager> instance = new Lazy<RoamingDataManager>(() =>
        {
            return new RoamingDataManager();
        });

        private RoamingDataManager()
        {
            // Maps each supported collection name to the exact runtime type its items must have.
            // Subtypes are rejected by the equality checks below.
            this.roamingCollectionsDictionary = new Dictionary<string, Type>() 
            {
                { SportsEntityCollectionType.MyTeams.ToString(), typeof(SportsEntityInfo) },
                { SportsEntityCollectionType.MyPlayers.ToString(), typeof(SportsEntityInfo) },
                { SportsEntityCollectionType.MyLeagues.ToString(), typeof(string)},
            };

            this.appDataStore = IsolatedStorageSettings.ApplicationSettings;
            // Settings and collections share one store, so a setting name equal to a collection
            // name would overwrite that collection.
            this.roamingSettingsContainer = appDataStore;
            this.roamingCollectionsContainer = appDataStore;
        }

        public static RoamingDataManager Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Tries to check wether or not the entity exists in the roaming data collection.
        /// </summary>
        /// <param name="collectionName">The name of the roaming data collection.</param>
        /// <param name="entity">The entity serialized as a string.</param>
        /// <param name="doesEntityExist">The result returned from the function.</param>
        /// <returns>True if the function ran successfully, otherwise false.</returns>
        public bool TryCheckEntityExistsInCollection(string collectionName, object entity, out bool doesEntityExist)
        {
            doesEntityExist = false;
            if (entity == null)
            {
                return false;
            }

            if (!this.IsSupportedCollection(collectionName))
            {
                return false;
            }

            // A collection that does not exist is a successful check with the answer "not found".
            if (!DoesCollectionExist(collectionName))
            {
                doesEntityExist = false;
                return true;
            }

            Type entityType = entity.GetType();
            Type collectionEntityType = this.roamingCollectionsDictionary[collectionName];

            if (entityType != collectionEntityType)
            {
                return false;
            }

            string serializedEntity = null;

            if (!Json.TrySerialize(
                    entityType,
                    entity,
                    out serializedEntity))
            {
                return false;
            }

            string entities = (string)roamingCollectionsContainer[collectionName.ToString()];

            IEnumerable<string> serializedEntities = entities.Split(new char[] { RoamingDataManager.CollectionItemSeparator });

            foreach (string se in serializedEntities)
            {
                // Matching compares the serialized text ordinally. Two items are equal only if
                // they serialize to identical strings.
                if (serializedEntity.Equals(se, StringComparison.Ordinal))
                {
                    doesEntityExist = true;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Tries to add an entity to the specified roaming collection.
        /// </summary>
        /// <param name="collectionName">The name of the roaming collection.</param>
        /// <param name="entity">The entity to be serialized and appended to the collection.</param>
        /// <returns>True if the function ran successfully, otherwise false.</returns>
        public bool TryAddToCollection(string collectionName, object entity)
        {
            if (entity == null)
            {
                return false;
            }

            if (!this.IsSupportedCollection(collectionName))
            {
                return false;
            }

            Type entityType = entity.GetType();
            Type collectionEntityType = this.roamingCollectionsDictionary[collectionName];

            if (entityType != collectionEntityType)
            {
                return false;
            }

            string serializedEntity = null;

            if (!Json.TrySerialize(
                    entityType,
                    entity,
                    out serializedEntity))
            {
                return false;
            }

            // Duplicates are refused. Adding an item that is already present returns false, not
            // true.
            if (DoesCollectionExist(collectionName))
            {
                bool doesEntityExist;
                if(this.TryCheckEntityExistsInCollection(collectionName, entity, out doesEntityExist) && !doesEntityExist)
                {
                    string entities = (string)roamingCollectionsContainer[collectionName.ToString()];
                    // An empty stored value becomes the single item, so no leading separator is
                    // written. For example, "a" then "b" gives a, NUL, b.
                    entities = String.IsNullOrEmpty(entities)
                                   ? serializedEntity
                                   : String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", entities, RoamingDataManager.CollectionItemSeparator, serializedEntity);

                    try
                    {
                        roamingCollectionsContainer[collectionName.ToString()] = entities;
                        // Save persists the value to isolated storage immediately. A failure there
                        // is reported as false.
                        roamingCollectionsContainer.Save();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                try
                {
                    roamingCollectionsContainer[collectionName.ToString()] = serializedEntity;
                    roamingCollectionsContainer.Save();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries to remove an entity from the specified roaming collection.
        /// </summary>
        /// <param name="collectionName">The name of the roaming collection.</param>
        /// <param name="entity">The entity to be serialized and removed from the collection.</param>
        /// <returns>True if the function ran successfully, otherwise false.</returns>
        public bool TryRemoveFromCollection(string collectionName, object entity)
        {
            if (entity == null)
            {
                return false;
            }

            // Removing from a collection that does not exist counts as a failure.
            if (!this.IsSupportedCollection(collectionName) ||
                !this.DoesCollectionExist(collectionName))
            {
                return false;
            }

            Type entityType = entity.GetType();
            Type collectionEntityType = this.roamingCollectionsDictionary[collectionName];

            if (entityType != collectionEntityType)
            {
                return false;
            }

            string serializedEntity = null;

            if (!Json.TrySerialize(
                    entityType,
                    entity,
                    out serializedEntity))
            {
                return false;
            }

            bool doesEntityExist = false;
            int indexOfItemToBeRemoved = -1;

            string entities = (string)roamingCollectionsContainer[collectionName.ToString()];

            var serializedEntities = entities.Split(new char[] { RoamingDataManager.CollectionItemSeparator }).ToList();

            foreach (string se in serializedEntities)
            {
                if (serializedEntity.Equals(se, StringComparison.Ordinal))
                {
                    doesEntityExist = true;
                    // IndexOf returns the first match. Add refuses duplicates, so there is at most
                    // one match.
                    indexOfItemToBeRemoved = serializedEntities.IndexOf(se);
                    break;
                }
            }

            if (!doesEntityExist)
            {
                return false;
            }

            serializedEntities.RemoveAt(indexOfItemToBeRemoved);

            {
                // The remaining items are joined again. Removing the last item stores an empty
                // string; the key is not deleted, so the collection still exists.
                string newCollection = String.Empty;

                foreach (string se in serializedEntities)
                {
                    if (String.IsNullOrEmpty(newCollection))
                    {
                        newCollection = se;
                    }
                    else
                    {
                        newCollection = newCollection + RoamingDataManager.CollectionItemSeparator + se;
                    }
                }

                roamingCollectionsContainer[collectionName.ToString()] = newCollection;
                // Unlike the add path, a failure to save here is not caught and reaches the
                // caller.
                roamingCollectionsContainer.Save();
            }

            return true;
        }

        /// <summary>
        /// Tries to read the roaming collection specified.
        /// </summary>
        /// <param name="collectionName">The name of the roaming collection.</param>
        /// <param name="collection">The roaming collection in deserialized format.</param>
        /// <returns>True if the function ran successfully, otherwise false.</returns>
        public bool TryReadCollection(string collectionName, out IList<object> collection)
        {
            // collection is never null, even on failure, so callers can test Count safely.
            collection = new List<object>();
            if (!DoesCollectionExist(collectionName))
            {
                return false;
            }
            if (!this.IsSupportedCollection(collectionName))
            {
                return false;
            }

            string entities = (string)roamingCollectionsContainer[collectionName];
            string[] serializedEntities = entities.Split(new char[] { RoamingDataManager.CollectionItemSeparator }, StringSplitOptions.RemoveEmptyEntries);

            Type entityType = this.roamingCollectionsDictionary[collectionName];

            // A single item that fails to deserialize makes the whole read fail. Items read before
            // it stay in the list, but false is returned.
            foreach (string se in serializedEntities)
            {
                object deserializedEntity = null;
                if (!Json.TryDeserialize(
                        entityType,
                        se,
                        out deserializedEntity))
                {
                    return false;
                }
                else
                {
                    collection.Add(deserializedEntity);
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the roaming collection if it exists.
        /// </summary>
        /// <param name="collectionName">The name of the roaming collection.</param>
        public void ClearCollection(string collectionName)
        {
            // The key is kept with an empty value, so DoesCollectionExist stays true. Save is not
            // called here.
            if (this.DoesCollectionExist(collectionName))
            {
                roamingCollectionsContainer[collectionName.ToString()] = String.Empty;
            }
        }

        /// <summary>
        /// Removes the specified roaming collection entirely.
        /// </summary>
        /// <param name="collectionName">The name of the roaming collection.</param>
        public void RemoveCollection(string collectionName)
        {
            if (this.DoesCollectionExist(collectionName))
            {
                // Save is not called here, so removal is persisted only by a later Save.
                roamingCollectionsContainer.Remove(collectionName.ToString());
            }
        }

        /// <summary>
        /// Tries to read the roaming data setting specified.
        /// </summary>
        /// <param name="settingName">The name of the roaming data setting.</param>
        /// <param name="settingValue">The value of the roaming data setting.</param>
        /// <returns>True if the function ran successfully and the setting was found, otherwise false.</returns>
        public bool TryReadSetting(string settingName, out object settingValue)
        {
            settingValue = null;
            // The lookup is not limited to the supported collection names, so it can also return a
            // raw collection string.
            if (!roamingSettingsContainer.Contains(settingName))
            {
                return false;
            }

            settingValue = roamingSettingsContainer[settingName];
            return true;
        }

        /// <summary>
        /// Tries to write the setting specified and its value to the roaming data container.
        /// </summary>
        /// <param name="settingName">The name of the setting to add/update.</param>
        /// <param name="settingValue">The value of the setting.</param>
        /// <returns>True if the function ran successfully, otherwise false.</returns>
        public bool TryWriteSetting(string settingName, object settingValue)
        {
            try
            {
                // Save is not called, so the value is held in memory until the store is saved.
                roamingSettingsContainer[settingName] = settingValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Measures the UTF-8 JSON byte length of obj as DataContractJsonSerializer writes it.
        /// </summary>
        private static ulong GetEntitySizeInBytes(Type objType, object obj)
        {
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(objType);

            using (MemoryStream stream = new MemoryStream())
            {
                jsonSerializer.WriteObject(stream, obj);
                byte[] serializedEntity = stream.ToArray();
                return (ulong)serializedEntity.Length;
            }
        }

        private bool DoesCollectionExist(string collectionName)
        {
            return roamingCollectionsContainer.Contains(collectionName.ToString());
        }

        private bool IsSupportedCollection(string collectionName)
        {
            // Only the names registered in the constructor are supported, and they match exactly
            // and case-sensitively.
            return this.roamingCollectionsDictionary.ContainsKey(collectionName);
        }
    }
}

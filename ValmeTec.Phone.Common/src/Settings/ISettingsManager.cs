/*
 * Settings contract keyed by EntityTypes: items are added, checked and removed per entity type by
 * id, each with an optional metadata string, and first-run flags are read with IsFRE and set with
 * CommitFREDone.
 */
namespace ValmeTec.Phone.Common.Settings
{
    using System.IO.IsolatedStorage;
    using System.Collections.Generic;
    using ValmeTec.Phone.Common.Utils;
    using Platform.Instrumentation;

    public interface ISettingsManager
    {
        bool AddItemToEntity(string id, EntityTypes type, string entityMetadata = null);
        string GetEntityValue(string key);
        string GetEntityValue(EntityTypes type);
        bool IsEntityAdded(string id, EntityTypes type);
        bool RemoveItemFromEntity(string id, EntityTypes type);
        /// <summary>
        /// SourceListPanel stores its ordered source list here, passing id-to-JSON metadata.
        /// </summary>
        bool SetEntityValue(EntityTypes type, string value, Dictionary<string, string> entityMetadataDict = null);
        string GetEntityMetadata(string id, EntityTypes type);
        bool SetEntityMetadata(string id, EntityTypes type, string entityMetadata);
        bool RemoveEntityMetadata(string id, EntityTypes type);
        bool SetEntityValue(string key, object value);
        bool IsFRE(string key);
        void CommitFREDone(string key);
    }
}

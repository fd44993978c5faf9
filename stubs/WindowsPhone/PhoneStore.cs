// Stand-in helper, not a phone type: keeps what the phone itself keeps for an app (its settings and
// its pinned tiles) as JSON files in the app's isolated store, so a later process sees them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Phone
{
    internal static class PhoneStore
    {
        /// <summary>The app's package (its installed files): the program's own folder, or the app's folder the host names.</summary>
        internal static string PackageFolder { get; set; } = AppContext.BaseDirectory;

        static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new WithoutUIElements(),
            Formatting = Formatting.Indented
        });

        internal static T Read<T>(string fileName) where T : class
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(fileName))
                    return null;
                using (JsonTextReader reader = new JsonTextReader(new StreamReader(store.OpenFile(fileName, FileMode.Open, FileAccess.Read))))
                    return Serializer.Deserialize<T>(reader);
            }
        }

        internal static void Write(string fileName, object value)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(fileName, FileMode.Create, FileAccess.Write)))
                Serializer.Serialize(writer, value);
        }

        /// <summary>Each value is kept with its type, so it comes back as the type it was stored as.</summary>
        internal static Dictionary<string, object> ReadValues(string fileName)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, StoredValue> entry in Read<Dictionary<string, StoredValue>>(fileName) ?? new Dictionary<string, StoredValue>())
            {
                Type type = entry.Value.Type == null ? null : Type.GetType(entry.Value.Type);
                if (entry.Value.Type == null || type != null)
                    values[entry.Key] = type == null ? null : entry.Value.Value.ToObject(type, Serializer);
            }
            return values;
        }

        internal static void WriteValues(string fileName, IDictionary<string, object> values)
        {
            Dictionary<string, StoredValue> stored = new Dictionary<string, StoredValue>();
            foreach (KeyValuePair<string, object> entry in values)
                stored[entry.Key] = new StoredValue
                {
                    Type = entry.Value?.GetType().AssemblyQualifiedName,
                    Value = entry.Value == null ? null : JToken.FromObject(entry.Value, Serializer)
                };
            Write(fileName, stored);
        }

        class StoredValue
        {
            public string Type { get; set; }
            public JToken Value { get; set; }
        }

        /// <summary>UI elements belong to one process's UI thread and are not kept.</summary>
        class WithoutUIElements : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (typeof(UIElement).IsAssignableFrom(property.PropertyType))
                    property.ShouldSerialize = instance => false;
                return property;
            }
        }
    }
}

// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings: the app's settings,
// kept in its isolated store and saved when the process ends, as on the phone.
using System;
using System.Collections.Generic;
using Microsoft.Phone;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static readonly object Sync = new object();
        static IsolatedStorageSettings applicationSettings;
        Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (Sync)
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings();
                        applicationSettings.Reload();
                        AppDomain.CurrentDomain.ProcessExit += (sender, e) => applicationSettings.Save();
                    }
                    return applicationSettings;
                }
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        /// <summary>
        /// Keys is a plain sequence here, without the Count that the phone's Keys collection has.
        /// </summary>
        public IEnumerable<string> Keys => values.Keys;

        public bool Contains(string key) => values.ContainsKey(key);

        public void Add(string key, object value) => values.Add(key, value);

        public bool Remove(string key) => values.Remove(key);

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (values.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save() => PhoneStore.WriteValues(FileName, values);

        /// <summary>Reads the saved settings again, dropping unsaved changes (the host's fresh start).</summary>
        internal void Reload() => values = PhoneStore.ReadValues(FileName);
    }
}

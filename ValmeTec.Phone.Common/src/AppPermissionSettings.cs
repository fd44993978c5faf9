namespace ValmeTec.Phone.Common
{
    using System;
    using System.ComponentModel;
    using System.IO.IsolatedStorage;
    using ValmeTec.Phone.Common.ViewModels;

    /// <summary>
    /// Wraps the application's isolated-storage settings. In the design tool the store is never
    /// assigned, and only GetValueOrDefault checks for that case.
    /// </summary>
    public class AppPermissionSettings
    {   
        IsolatedStorageSettings settings;
        
        #region application-defined settings
        /// <summary>
        /// Raised synchronously from AddOrUpdateValue with a SettingsChangedEventArgs, after the
        /// in-memory value has changed.
        /// </summary>
        public EventHandler SettingsChangedHandler = null;
        #endregion


        public AppPermissionSettings()
        {
            if (!DesignerProperties.IsInDesignTool)
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
            }
        }

        // Add or update value to the isolated storage for settings that can be changed by the end user.
        // Returns false if the value is unchanged.
        public bool AddOrUpdateValue(string Key, Object value)
        {
            // The != below compares object references, so storing a newly boxed value that equals
            // the old one still counts as a change.
            var valueChanged = false;

            // If the key exists
            if (settings.Contains(Key))
            {
                // If the value has changed
                if (settings[Key] != value)
                {
                    settings[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            else
            {
                settings.Add(Key, value);
                valueChanged = true;
            }

            // The event fires before anything is persisted; changes reach storage only when Save
            // is called.
            if (valueChanged && SettingsChangedHandler != null)
            {
                EventArgs changedEventArgs = new SettingsChangedEventArgs { SettingKey = Key, NewValue = value };
                SettingsChangedHandler(this, changedEventArgs);
            }
            return valueChanged;
        }

        public bool AddOrUpdateValue(ValmeTec.Phone.Common.ViewModels.Permission p, object value)
        {
            // Maps the permission to its storage key through PermissionMap, then behaves like the
            // string overload.
            string key = PermissionMap.keyToInfoMap[p].SettingKey;
            return AddOrUpdateValue(key, value);
        }

        // Get a saved value or the default
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            //For design-time support, it returns the default value.
            if (DesignerProperties.IsInDesignTool)
                return defaultValue;

            T value;

            // If the key exists, retrieve the value.
            if (settings.Contains(Key))
            {
                // This is a direct cast, so a stored value of a different type than T throws
                // rather than falling back to the default.
                value = (T)settings[Key];
            }
            // Otherwise, use the default value.
            else
            {
                value = defaultValue;
            }

            return value;
        }

        public T GetValueOrDefault<T>(ValmeTec.Phone.Common.ViewModels.Permission p, T defaultValue)
        {
            string key = PermissionMap.keyToInfoMap[p].SettingKey;
            return GetValueOrDefault<T>(key, defaultValue);
        }

        /// <summary>
        /// Remove a specific setting from the settings.
        /// </summary>
        /// <param name="key">key that is associated with the settings.</param>
        public bool Remove(string key)
        {
            return settings.Remove(key);
        }
        
        // Save the settings.
        public void Save()
        {
            // Writes the pending changes made by AddOrUpdateValue and Remove to isolated storage.
            settings.Save();
        }

        /// <summary>
        /// Check whether a key exists in the settings.
        /// </summary>
        /// <param name="key">the key to check</param>
        public bool Contains(string key)
        {
            return settings.Contains(key);
        }

        public bool Contains(ValmeTec.Phone.Common.ViewModels.Permission p)
        {
            string key = PermissionMap.keyToInfoMap[p].SettingKey;
            return Contains(key);
        }
    }

    public class SettingsChangedEventArgs: EventArgs
    {
        public string SettingKey;
        public object NewValue;
    }
}

/*
 * Binds one permission toggle to its stored value. The constructor looks up the header text,
 * setting key and default for a Permission, and SettingValue reads the stored flag. Writing it
 * saves the new value and, for two keys, applies it to notifications or network behavior.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System.Dynamic;
    using System.ComponentModel;

    using ValmeTec.Phone.Common;

    using Platform.Networking;
    using Platform.Notifications;

    using System.Threading.Tasks;
    using Microsoft.Phone.Shell;
    using System;
    using ValmeTec.Phone.Common.Providers;

    public class PermissionSetting : ViewModelBase
    {
        string headerText;
        public Permission PermissionIdentifier;
        string settingKey;
        bool defaultValue;

        /// <summary>
        /// Resolved from the container as each instance is created, before the constructor body
        /// runs.
        /// </summary>
        AppPermissionSettings settings = ApplicationService.Container.Resolve<AppPermissionSettings>();

        #region Publics

        public string HeaderText { get { return this.headerText; } set { this.SetProperty(ref this.headerText, value, "HeaderText"); } }

        public bool SettingValue
        {
            get
            {
                // Falls back to the mapped default when nothing has been stored for the key yet.
                return settings.GetValueOrDefault(settingKey, this.defaultValue);
            }
            set
            {
                // Nothing is cached here; the getter reads back what Toggled saved.
                this.Toggled(value);
            }
        }

        #endregion

        #region Constructor

        public PermissionSetting(Permission perm)
        {
            PermissionInfo info = PermissionMap.keyToInfoMap[perm];

            this.PermissionIdentifier = perm;
            this.HeaderText = info.HeaderText;
            this.defaultValue = info.DefaultValue;
            this.settingKey = info.SettingKey;
        }

        #endregion

        #region Provider Methods

        public void Toggled(bool enabled)
        {
            settings.AddOrUpdateValue(settingKey, enabled);
            // Branches on the setting key string, not the Permission value; notification changes
            // run on the thread pool through Task.Run without being awaited, while the Wi-Fi
            // setting is applied synchronously.
            if (settingKey.Equals("NotificationService"))
            {
                if (enabled)
                {
                    Task.Run(() => { NotificationManager.Instance.EnableNotifications(); });
                }
                else
                {
                    Task.Run(() => { NotificationManager.Instance.DisableToastNotifications(); });
                }
            }
            else if (settingKey.Equals("UpdateOnlyOnWiFi"))
            {
                NetworkManager.Instance.UpdateWifiSetting(enabled);
            }
        }

        #endregion

    }
}

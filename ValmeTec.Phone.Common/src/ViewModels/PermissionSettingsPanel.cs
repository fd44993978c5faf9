/*
 * Splits the permissions reported by an IPermissionsProvider into general, data and privacy lists,
 * using the type recorded for each one in PermissionMap. PermissionMap is a static lookup, filled
 * once, that holds a PermissionInfo for each known permission, plus a map from capability names to
 * permissions.
 */
using System;
using System.Collections.Generic;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Resources;

namespace ValmeTec.Phone.Common.ViewModels
{   
    public class PermissionsSettingsPanel : PanelBase
    {
        private List<PermissionSetting> permissions;
        private List<PermissionSetting> dataPermissions;
        private List<PermissionSetting> privacyPermissions;
        public List<PermissionSetting> Permissions
        {
            get
            {
                return permissions;
            }
            set
            {
                SetProperty<List<PermissionSetting>>(ref permissions, value);
            }
        }

        public List<PermissionSetting> DataPermissions
        {
            get
            {
                return dataPermissions;
            }
            set
            {
                SetProperty<List<PermissionSetting>>(ref dataPermissions, value);
            }
        }

        public List<PermissionSetting> PrivacyPermissions
        {
            get
            {
                return privacyPermissions;
            }
            set
            {
                SetProperty<List<PermissionSetting>>(ref privacyPermissions, value);
            }
        }

        /// <summary>
        /// The three lists are built locally and then assigned through the properties, so each one
        /// raises a single change notification.
        /// </summary>
        public PermissionsSettingsPanel(IPermissionsProvider provider)
            : base(true)
        {
            List<Permission> permissonSettings = provider.GetPermissions();
            List<PermissionSetting> commonPermissions = new List<PermissionSetting>();
            List<PermissionSetting> dataPermissions = new List<PermissionSetting>();
            List<PermissionSetting> privacyPermissions = new List<PermissionSetting>();  

            foreach (Permission item in permissonSettings)
            {     
                // The dictionary indexer throws KeyNotFoundException for a permission missing from
                // keyToInfoMap, so every permission the provider returns must be registered. A
                // permission whose type is none of the three is left out.
                if(PermissionMap.keyToInfoMap[item].Type == PermissionType.General)
                    commonPermissions.Add(new PermissionSetting(item));           
                else if(PermissionMap.keyToInfoMap[item].Type == PermissionType.Data)
                    dataPermissions.Add(new PermissionSetting(item));
                else if(PermissionMap.keyToInfoMap[item].Type == PermissionType.Privacy)
                    privacyPermissions.Add(new PermissionSetting(item));
            }
            this.Title = CommonResources.TitlePermissions;
            this.Permissions = commonPermissions;
            this.DataPermissions = dataPermissions;
            this.PrivacyPermissions = privacyPermissions;
        }
    }

    /// <summary>
    /// Holds the values passed to its constructor; in the code shown, only Type is read, by
    /// PermissionsSettingsPanel.
    /// </summary>
    public class PermissionInfo
    {
        public Permission Id;
        public string SettingKey;
        public bool DefaultValue;
        public string HeaderText;
        public PermissionType Type;

        public PermissionInfo(Permission id, string settingKey, bool defaultValue, string headerText, PermissionType type)
        {
            this.Id = id;
            this.SettingKey = settingKey;
            this.DefaultValue = defaultValue;
            this.HeaderText = headerText;
            this.Type = type;
        }
    }

    public static class PermissionMap
    {
        /// <summary>
        /// Runs once before PermissionMap is first used. The static field initializers run before
        /// this body, so both dictionaries exist when Add is called, and a duplicate key would make
        /// Add throw.
        /// </summary>
        static PermissionMap()
        {
            keyToInfoMap.Add(Permission.LocationService, new PermissionInfo(Permission.LocationService, "LocationService", true, CommonResources.LabelLocationService, PermissionType.General));
            keyToInfoMap.Add(Permission.NotificationService, new PermissionInfo(Permission.NotificationService, "NotificationService", false, CommonResources.LabelNotificationService, PermissionType.General));
            keyToInfoMap.Add(Permission.TileService, new PermissionInfo(Permission.TileService, "TileService", true, CommonResources.LabelLiveTiles, PermissionType.General));
            keyToInfoMap.Add(Permission.LockScreen, new PermissionInfo(Permission.LockScreen, "LockScreen", true, CommonResources.LabelLockScreen, PermissionType.General));
            
                //Data Settings
            keyToInfoMap.Add(Permission.UpdateOnlyOnWiFi, new PermissionInfo(Permission.UpdateOnlyOnWiFi, "UpdateOnlyOnWiFi", false, CommonResources.LabelUpdateOnlyOnWiFi, PermissionType.Data));

                //Privacy Settings
            keyToInfoMap.Add(Permission.Privacy, new PermissionInfo(Permission.Privacy, "Privacy", true, CommonResources.LabelCEIP, PermissionType.Privacy));

            // Only these two capability names map to a permission; the other four permissions have
            // no capability entry.
            capToPermMap.Add("ID_CAP_LOCATION", Permission.LocationService);
            capToPermMap.Add("ID_CAP_PUSH_NOTIFICATION", Permission.NotificationService);
        }

        public static Dictionary<Permission, PermissionInfo> keyToInfoMap = new Dictionary<Permission, PermissionInfo>();
        public static Dictionary<string, Permission> capToPermMap = new Dictionary<string, Permission>();        
    }
}

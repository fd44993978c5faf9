
/*
 * Each constant's value is the key string itself, so editing a value changes every comparison or
 * lookup that uses it. The UpdateOnlyOnWifi name is spelled differently from its
 * "UpdateOnlyOnWiFi" value.
 */
namespace Platform.Utilities
{
    /// <summary>
    /// Holds the group names for permission settings.
    /// </summary>
    public static class PermissionSettingsConstants
    {
        public const string UpdateOnlyOnWifiSettingName = "UpdateOnlyOnWiFi";
        public const string LocationServiceSettingName = "LocationService";
        public const string NotificationServiceSettingName = "NotificationService";
        public const string  TileServiceSettingName = "TileService";
        public const string LockScreenSettingName = "LockScreen";
        public const string PrivacySettingName = "Privacy";
    }
}

/*
 * Identifier contract for models found by filter text, plus the Permission and PermissionType
 * enumerations used by permission settings.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using ValmeTec.Phone.Common.Utils;

    // Idenifier Model
    public interface IIdentifierModel
    {
        string Identifier { get; set; }
    }

    // Permissions
    public enum Permission
    {
        LocationService,
        NotificationService,
        TileService,
        LockScreen,
        UpdateOnlyOnWiFi,
        Privacy
    };

    public enum PermissionType
    {
        General,
        Data,
        Privacy
    };
}

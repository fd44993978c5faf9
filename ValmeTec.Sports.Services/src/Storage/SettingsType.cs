/*
 * Keys naming each stored setting, covering refresh behavior, search history, server environment,
 * CMS preview and live tile configuration.
 */
namespace ValmeTec.Sports.Services.Storage
{
    public enum SettingsType
    {
        AutoRefresh,
        AutoRefreshInterval,
        AutoUpdate,
        SearchHistory,
        ApplicationServerEnvironment,
        CmsPreviewDebugModeOnly,
        PrimaryLiveTileUrl,
        LeagueLiveTileUrl,
        PrimaryLiveTileTitle,
        LeagueTileCmsMappings,
        EnableLiveTiles
    }
}

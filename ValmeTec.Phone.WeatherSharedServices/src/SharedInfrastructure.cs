/*
 * Shared enums for app tile categories and tile types, the IConfigurationCache contract with get,
 * set, update and save, and the location entity kinds that GeocodeLocation uses, where its
 * constructor defaults to City.
 */
using System.Collections.Generic;

namespace ValmeTec.Phone.WeatherSharedServices
{
    public enum AppTileCategory
    {
        Home,
        Secondary,
        LockScreen
    }

    public enum AppTileType
    {
        FlipSmall,
        FlipSmallBack,
        FlipMedium,
        FlipMediumBack,
        FlipLarge,
        FlipLargeBack,
        LOCKSCREEN
    }

    public interface IConfigurationCache
    {
        void SaveConfig();
        void UpdateConfig(IEnumerable<KeyValuePair<string, object>> config);
        T Get<T>(string key);
        void Set<T>(string key, T value);
    }
    public enum LocationEntityType
    {
        City,
        Ski,
        Beach
    }
}

/*
 * Abstract source of tile content for TileUpdaterAgent: GetData fetches data for a category and
 * GetImageData loads image bytes into it. The lock screen naming hooks default to an empty name
 * and a no-op.
 */
using ValmeTec.Phone.WeatherSharedServices;
using System;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    public abstract class TileDataProviderBase
    {
        public abstract object GetData(AppTileCategory appTileCategory, Uri uri);
        public abstract void GetImageData(AppTileType tileType, object tileData);

        public virtual string GetLockscreenFileName(string lastName)
        {
            return string.Empty;
        }

        public virtual void SetLockScreenFileName(string newName) { }
    }
}

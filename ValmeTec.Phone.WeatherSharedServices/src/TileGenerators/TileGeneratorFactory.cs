/*
 * Maps an AppTileType to a new tile generator: FlipMedium, FlipSmall and LOCKSCREEN each get a
 * fresh instance, while FlipLarge and every other value give null, so callers must check the
 * result.
 */
using Microsoft.Phone.Shell;

namespace ValmeTec.Phone.WeatherSharedServices.TileGenerators
{
    public class TileGeneratorFactory
    {
        public static TileUIGeneratorBase GetTileGenerator(AppTileType tileType)
        {
            switch (tileType)
            {
                case AppTileType.FlipMedium:
                    return new WeatherMediumTileGenerator();
                case AppTileType.FlipLarge:
                    return null;
                case AppTileType.FlipSmall:
                    return new WeatherSmallTileGenerator();
                case AppTileType.LOCKSCREEN:
                    return new WeatherLockScreenTileGenerator();

                default:
                    return null;
            }
        }
    }
}

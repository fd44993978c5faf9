/*
 * Names each flip tile size, front and back, plus a lock-screen value.
 */
namespace ValmeTec.Phone.TileServices
{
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
}

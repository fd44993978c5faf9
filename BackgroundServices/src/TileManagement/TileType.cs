/*
 * Whether tile data is for the primary tile or a secondary tile.
 */
namespace BackgroundServices.TileManagement
{
    public enum TileType
    {
        Primary, Secondary
    }
}

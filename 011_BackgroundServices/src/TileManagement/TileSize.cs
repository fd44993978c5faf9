namespace BackgroundServices.TileManagement
{
    /// <summary>
    /// Tile size names; nothing shown here refers to them.
    /// </summary>
    public enum TileSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }
}

namespace BackgroundServices.TileManagement
{
    /// <summary>
    /// Tile size names, as the finance agent and tile services spell them; Wide is the large tile.
    /// </summary>
    public enum TileSize
    {
        Small,
        Medium,
        Wide
    }
}

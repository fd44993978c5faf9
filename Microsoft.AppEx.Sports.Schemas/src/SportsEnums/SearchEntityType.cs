namespace Microsoft.AppEx.Sports.SportsEnums
{
    /// <summary>
    /// The entities a league roster request asks for (sent by name as type=).
    /// </summary>
    public enum SearchEntityType
    {
        Team,
        Player
    }
}

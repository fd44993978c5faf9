namespace Microsoft.AppEx.Sports.SportsEnums
{
    /// <summary>
    /// States of a game, compared by name with the status text of a schedule entry.
    /// </summary>
    public enum GameState
    {
        PreGame,
        InProgress,
        Final,
        FinalSuspended,
        Postponed
    }
}

namespace Microsoft.AppEx.Sports.SportsEnums
{
    /// <summary>
    /// Kinds of schedule, sent by name.
    /// </summary>
    public enum ScheduleType
    {
        Daily,
        Weekly
    }
}

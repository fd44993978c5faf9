namespace Microsoft.AppEx.Sports.Schemas.TypeDefs
{
    /// <summary>
    /// How often a page refreshes its data.
    /// </summary>
    public enum RefreshIntervalMode
    {
        NeverRefresh,
        SlowRefresh,
        MediumRefresh,
        FastRefresh
    }
}

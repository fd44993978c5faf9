namespace Platform.Networking
{
    // Specifies a number of situations in which an app may decide to restrict network traffic.
    public enum NetworkCostSuggestion
    {
        // The app is allowed to download data.
        Standard,
        // The app should download data only if it has marked the data as important.
        Conservative,
        // The app is not expected to download data.
        HighCost,
        /// <summary>
        /// None has no comment, unlike the other members; it is the last member and not the zero
        /// default.
        /// </summary>
        None,
    }
}

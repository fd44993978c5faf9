namespace Platform.DataServices
{
    /// <summary>
    /// Enum class to represent the inputSource preferences of the user.
    /// </summary>
    public enum InputSource
    {
        /// <summary>
        /// Network services should be pinged in an attempt to fetch the item.
        /// </summary>
        Network,
        /// <summary>
        /// Cache service should be checked to resolve the query.
        /// </summary>
        Cache,
        /// <summary>
        /// App data should be queried to get the item.
        /// </summary>
        Local,
    }
}

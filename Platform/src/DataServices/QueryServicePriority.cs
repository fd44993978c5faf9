namespace Platform.DataServices
{
    /// <summary>
    /// Enum to capture priority for a query service task.
    /// </summary>
    public enum QueryServicePriority
    {
        /// <summary>
        /// An item for which a UI update is expected.
        /// </summary>
        High = 10,

        /// <summary>
        /// An item which is not critical to a UI update.
        /// </summary>
        Medium = 20,

        /// <summary>
        /// An item which is not critical to the UI, and can be tombstoned.
        /// </summary>
        Low = 30
    }
}

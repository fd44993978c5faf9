namespace Platform.DataServices
{
    /// <summary>
    /// Enum to describe the possible query service messaging settings.
    /// </summary>
    public enum QueryServiceMessaging
    {
        /// <summary>
        /// Do not send a message to the UI.
        /// </summary>
        None = 0,

        /// <summary>
        /// Send a small message to the UI.
        /// </summary>
        Small,

        /// <summary>
        /// Send a large message to the UI.
        /// </summary>
        Large
    }
}

namespace ValmeTec.Phone.Common
{
    /// <summary>
    /// Class that represents a design-time (no-op) implementation of the <see cref="IMessagingService" /> interface.
    /// </summary>
    public sealed class NoOpMessagingService : IMessagingService
    {
        /// <summary>
        /// Triggers the show dialog.
        /// </summary>
        public void ShowDialog()
        {
        }

        /// <summary>
        /// Triggers the dismiss dialog.
        /// </summary>
        /// <param name="changes">if set to <c>true</c> [changes].</param>
        public void DismissDialog(bool changes)
        {
        }

        /// <summary>
        /// Triggers the show alert.
        /// </summary>
        public void ShowAlert()
        {
        }

        /// <summary>
        /// Triggers the dismiss alert.
        /// </summary>
        public void DismissAlert()
        {
        }
    }
}

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for pages that do not use internal panels.
    /// </summary>
    internal sealed class PageProxyStub : IPageProxy
    {
        #region IPageProxy Members

        /// <summary>
        /// Sets the specified panel to this proxy.
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void SetPanel(IPanelViewModel panel)
        {

        }
        #endregion
    }
}

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides functionality for the page proxy that works with a panel page.
    /// </summary>
    internal sealed class PanelPageProxy : IPageProxy
    {
        private PanelPage page;

        public PanelPageProxy(PanelPage page)
        {
            this.page = page;
        }

        #region IPageProxy Members

        /// <summary>
        /// Sets the specified panel to this proxy.
        /// </summary>
        /// <param name="panel">The panel.</param>
        public void SetPanel(IPanelViewModel panel)
        {
            // Replaces the single panel; the new panel is not realized here the way it is in the
            // PanelPage constructor.
            this.page.Panel = panel;
        }
        #endregion
    }
}

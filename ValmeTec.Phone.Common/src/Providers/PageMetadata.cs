using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    /// <summary>
    /// Contains metadata for a page to be rendered: PageTitle and a Panel object
    /// </summary>
    public sealed class PageMetadata
    {
        /// <summary>
        /// Title shown for the page; may be empty.
        /// </summary>
        public string Title { get; set; }

        public IPanelViewModel Panel { get; set; }
    }
}

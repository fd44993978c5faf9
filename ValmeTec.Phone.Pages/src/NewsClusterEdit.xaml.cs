namespace ValmeTec.Phone.Pages.Views
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Navigation;
    using ValmeTec.Phone.Common;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;

    /// <summary>
    /// news cluster edit for phone page.
    /// </summary>
    public partial class NewsClusterEdit : CommonBasePage
    {
        #region Fields

        /// <summary>
        /// News cluster panel object.
        /// </summary>
        private NewsClusterEditPanel newsClusterEditViewModel;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the NewsClusterEdit class.
        /// </summary>
        public NewsClusterEdit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setup the DataContext and Indicate the panel 
        /// </summary>
        protected override void InitializeDataContext()
        {
            string mkt = null;
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);
            this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string>("NewsClusterEdit", mkt);
            // If the panel is not a NewsClusterEditPanel, this field is null and PersistItems in
            // OnNavigatedFrom throws.
            this.newsClusterEditViewModel = ((PanelPage)this.DataContext).Panel as NewsClusterEditPanel;
        }

        /// <summary>
        /// Raises the 'NavigatedFrom'' event at beginning to save the panel items.
        /// </summary>
        /// <param name="e">Arguments raised from navigation event invocation</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Runs on every navigation away from the page, so the category edits are saved without
            // a separate save action.
            this.newsClusterEditViewModel.PersistItems();
        }

        #region Overriden Landing methods

        /// <summary>
        /// Gets the impression context for the news cluster content page.
        /// </summary>
        /// <returns>Name of the page (e.g. 'News Cluster Edit')</returns>
        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "/News Cluster Edit", new object[] { });
        }

        /// <summary>
        /// Gets the impression type of the news cluster edit page.
        /// </summary>
        /// <returns>Impression type (e.g. "NewsClusterEditPage")</returns>
        public override string GetImpressionType()
        {
            return "NewsClusterEditPage";
        }

        /// <summary>
        /// Gets the content id for instrumentation.
        /// </summary>
        /// <returns>Content id of the content being shared.</returns>
        public override string GetContentViewContentId()
        {
            // This page reports no content id to instrumentation.
            return string.Empty; 
        }

        /// <summary>
        /// Gets the content view type of the content being shared.
        /// </summary>
        /// <returns>The type of the content.</returns>
        public override string GetContentViewType()
        {
            return "news cluster edit";
        }
        #endregion Overriden Landing methods

    }
}

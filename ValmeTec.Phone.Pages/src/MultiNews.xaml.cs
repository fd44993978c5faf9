namespace ValmeTec.Phone.Pages.Views
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using ValmeTec.Phone.Common;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Controls;
    using Newtonsoft.Json;

    /// <summary>
    /// MultiNews for phone page.
    /// </summary>
    public partial class MultiNews : CommonBasePage
    {
        /// <summary>
        /// Setting object for getting data about what can be addded to favorites.
        /// </summary>
        private ISettingsManager settings;

        /// <summary>
        /// Name of the edition.
        /// </summary>
        private string name;

        /// <summary>
        /// Id for the edition.
        /// </summary>
        private string id;

        /// <summary>
        /// Type of MultiNews page.
        /// </summary>
        private NewsType newsType;

        /// <summary>
        /// Type of the newstype reqested from MultiNews page.
        /// </summary>
        private EntityTypes entityType;

        /// <summary>
        /// Metadata for the newstype requested from MultiNews page.
        /// </summary>
        private string entityMetadata;

        /// <summary>
        /// Market for the edition.
        /// </summary>
        private string market;

        /// <summary>
        /// Pinning object for the page.
        /// </summary>
        private ITileManager pinning;

        /// <summary>
        /// Indicates whether the add/remove buttons should be visible.
        /// </summary>
        private bool isAppBarVisible; 

        /// <summary>
        /// Id for the edition.
        /// </summary>
        private string tempId; 

        /// <summary>
        /// Type of the newstype reqested from MultiNews page.
        /// </summary>
        private string entitytype;

        /// <summary>
        /// Initializes a new instance of the MultiNews class.
        /// </summary>
        public MultiNews()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets AddCommand.
        /// </summary>
        public DelegateExecuteCommand AddCommand { get; private set; }

        /// <summary>
        /// Gets DeleteCommand.
        /// </summary>
        public DelegateExecuteCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Setup the DataContext and indicate the Flipview panel type
        /// </summary>
        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();
            string pageName = string.Empty;
            string typeOfPageString = string.Empty;
            string source = null;
            string subtitles = string.Empty;
            string feedNames = string.Empty;
            this.tempId = this.entitytype = string.Empty;

            this.NavigationContext.QueryString.TryGetValue("name", out pageName);
            this.NavigationContext.QueryString.TryGetValue("id", out this.tempId);
            this.NavigationContext.QueryString.TryGetValue("type", out typeOfPageString);
            this.NavigationContext.QueryString.TryGetValue("entitytype", out this.entitytype);
            this.NavigationContext.QueryString.TryGetValue("mkt", out source);
            this.NavigationContext.QueryString.TryGetValue("rssnames", out feedNames);
            this.NavigationContext.QueryString.TryGetValue("rssfeed", out subtitles);
            NewsType typeOfPage;
            if (!Enum.TryParse<NewsType>(typeOfPageString, out typeOfPage))
            {
                typeOfPage = NewsType.Bedrock;
            }

            if (typeOfPage == NewsType.Bedrock && string.IsNullOrEmpty(source))
            {
                // If no market was included in the query string, default to the market override
                source = GlobalizationUtils.GetCMSMarketOverride();
            }

            this.isAppBarVisible = false;
            EntityTypes entityTypeParsed;
            // If parsing fails, entityTypeParsed keeps its default value, which is still copied
            // into this.entityType below.
            if (Enum.TryParse<EntityTypes>(this.entitytype, out entityTypeParsed))
            {
                this.isAppBarVisible = true;
                // Pinning is only set up for source; for any other type
                // this.pinning stays null.
                if (entityTypeParsed == EntityTypes.source)
                {
                    Uri multinewsPageUri =
                        entityTypeParsed == EntityTypes.unknown
                            ? new Uri(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    UrlUtils.MultiNewsPageUrl,
                                    WebUtility.UrlEncode(pageName),
                                    WebUtility.UrlEncode(this.id),
                                    typeOfPageString,
                                    this.entityType,
                                    string.Empty,
                                    source),
                                UriKind.Relative)

                            : new Uri(this.getAbsoluteUri(), UriKind.Relative);
                    this.pinning = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri, EntityTypes>(
                        "News",
                        pageName,
                        multinewsPageUri,
                        entityTypeParsed);
                }
            }

            this.DataContext = typeOfPage == NewsType.RSSSource ?
                ApplicationService.Container.ResolveNamed<IPageViewModel, string, NewsType, string, string>("MultiNews", pageName, typeOfPage, subtitles, feedNames) :
                ApplicationService.Container.ResolveNamed<IPageViewModel, string, NewsType, string>("MultiNews", pageName, typeOfPage, source);
            this.name = pageName;
            // The id field is only set from tempId here, after the pinning URI has already been
            // built.
            this.id = this.tempId;
            this.newsType = typeOfPage;
            this.entityType = entityTypeParsed;
            this.market = source;
            this.AddCommand = new DelegateExecuteCommand(this.Add_Click);
            this.DeleteCommand = new DelegateExecuteCommand(this.Delete_Click);

            this.settings = ApplicationService.Container.Resolve<ISettingsManager>();
            // The async void call returns at its first await, so this method can finish before the
            // app bar state is set.
            this.initializeAppbar();
        }

        #region Overriden Methods

        /// <summary>
        /// Gets the impression context for the news content page.
        /// </summary>
        /// <returns>Name of the page (e.g. 'Multi News')</returns>
        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "/Multi News", new object[] { });
        }

        /// <summary>
        /// Gets the impression context for the multinews content page.
        /// </summary>
        /// <returns>Impression type (e.g. "MultiNewsPage")</returns>
        public override string GetImpressionType()
        {
            return "MultiNewsPage";
        }

        /// <summary>
        /// Gets the content id for instrumentation.
        /// </summary>
        /// <returns>Content id of the content being shared.</returns>
        public override string GetContentViewContentId()
        {
            return string.IsNullOrWhiteSpace(this.tempId) ? "NONE" : this.tempId;
        }

        /// <summary>
        /// Gets the content view type of the content being shared.
        /// </summary>
        /// <returns>The type of the content.</returns>
        public override string GetContentViewType()
        {
            return "multi news";
        }
        #endregion Overriden Methods

        /// <summary>
        /// Raises the 'Resumed'' event at beginning.
        /// </summary>
        public override void OnResume()
        {
            if (this.pinning != null)
            {
                this.EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        #region Appbar methods

        /// <summary>
        /// Initializes the appbar values for the page.
        /// </summary>
        private async void initializeAppbar()
        {
            bool isEdtionAdded = this.settings.IsEntityAdded(this.id, this.entityType);

            // Fetching markets as we can't get extra data with crawled model.
            if (this.entityType == EntityTypes.source)
            {
                var marketProvider = ApplicationService.Container.Resolve<IItemsProvider<SourceModel>, string>(this.market);
                IEnumerable<SourceModel> markets = await marketProvider.GetItems();
                List<SourceModel> marketList = markets != null ? markets.ToList() : new List<SourceModel>();
                // If no source matches the id, model is null and entityMetadata becomes the JSON
                // text "null".
                SourceModel model = marketList.Where(s => s.Id == this.id).FirstOrDefault();
                this.entityMetadata = JsonConvert.SerializeObject(model);
            }

            if (this.isAppBarVisible)
            {
                if (this.entityType == EntityTypes.source)
                {
                    // The add button is enabled only when the item is not already saved, and
                    // remove is the reverse.
                    this.ToggleFavoriteButtons(!isEdtionAdded);
                }
                else
                {
                    this.AddCommand.CanExecuteValue = false;
                    this.DeleteCommand.CanExecuteValue = false;
                    this.appBar.Mode = Microsoft.Phone.Shell.ApplicationBarMode.Minimized;
                }
            }
            else
            {
                this.AddCommand.CanExecuteValue = false;
                this.DeleteCommand.CanExecuteValue = false;
                if (this.entityType == EntityTypes.unknown)
                {
                    this.appBar.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.appBar.Mode = Microsoft.Phone.Shell.ApplicationBarMode.Minimized;
                }
            }

            // Set the datacontext of the AppBar after possible collapsing
            this.appBar.DataContext = this;
        }

        /// <summary>
        /// Handles click operation of Add operation in AppBar.
        /// </summary>
        private void Add_Click()
        {
            this.settings.AddItemToEntity(this.id, this.entityType, this.entityMetadata);

            // Toggling the Favorite Buttons
            this.ToggleFavoriteButtons(false);
        }
        
        /// <summary>
        /// Handles click operation of Delete operation in AppBar.
        /// </summary>
        private void Delete_Click()
        {
            if (this.entityType == EntityTypes.source &&
                this.newsType == NewsType.RSSSource)
            {
                this.settings.RemoveItemFromEntity(this.id, this.entityType);
            }
            else
            {
                this.settings.RemoveItemFromEntity(this.id, this.entityType);
            }

            // Toggling the Favorite Buttons
            this.ToggleFavoriteButtons(true);

            // this.pinning is only set for a source; any other type has no tile to unpin.
            if (this.pinning != null && this.pinning.IsPagePinned())
            {
                // Removing the favourite also unpins the page, and the pin button is set up again
                // afterwards.
                this.pinning.UnpinPage();
                this.EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        /// <summary>
        /// Event of appbar loaded
        /// </summary>
        /// <param name="sender">Object sending event</param>
        /// <param name="e">parameters for executing method</param>
        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.isAppBarVisible == false)
            {
                // Hides the platform bar before the base setup runs; pinning is enabled below only
                // when the bar is visible.
                this.ApplicationBar.IsVisible = false;
            }

            base.AppBar_OnLoaded(sender, e);
            if (this.pinning != null && this.isAppBarVisible)
            {
                this.EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        /// <summary>
        /// Enable/Disable Add and Delete Favorite Buttons of Edition
        /// </summary>
        /// <param name="showAddButton">boolean of whether Add button should be shown</param>
        private void ToggleFavoriteButtons(bool showAddButton)
        {
            this.AddCommand.CanExecuteValue = showAddButton;
            this.DeleteCommand.CanExecuteValue = !showAddButton;
        }
        #endregion Appbar methods

        /// <summary>
        /// Raises to add the page to user cards.
        /// </summary>
        protected override void OnPinned()
        {
            bool isEntityAdded = this.settings.IsEntityAdded(this.id, this.entityType);
            // Pinning adds the item to favourites if it is not there yet, so a pinned page always
            // has a saved entry.
            if (!isEntityAdded)
            {
                this.Add_Click();
            }
        }
    }
}

/*
 * Shows news for a name, id, news type and market taken from the query string, and manages whether
 * that entity is a favorite and a pinned tile. InitializeDataContext parses the query, resolves
 * the "News" view model and, for newsCluster and source entities only, resolves a tile manager. It
 * then starts initializeAppbar, which reads the favorite state from the settings manager and, for
 * sources, loads the source's details as JSON metadata. Add, delete and pin actions all go through
 * the settings manager and ToggleFavoriteButtons, so the two commands are never enabled together.
 * Deleting a favorite also unpins its tile.
 */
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
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;

namespace ValmeTec.Phone.Pages.Views
{
    public partial class News : CommonBasePage
    {         
        /// <summary>
        /// Resolved at the end of InitializeDataContext; initializeAppbar and every favorite action
        /// read it, so it must be set before initializeAppbar runs.
        /// </summary>
        private ISettingsManager settings;
        private string name;
        private string id;
        private NewsType newsType;
        private EntityTypes entityType;


        /// <summary>
        /// JSON stored with the favorite. It is set only for source entities, after the provider
        /// call returns; until then, and for other entity types, it stays null.
        /// </summary>
        private string entityMetadata;
        private string market;

        private ITileManager pinning;

        private bool isAppBarVisible;

        public DelegateExecuteCommand AddCommand { get; private set; }

        public DelegateExecuteCommand DeleteCommand { get; private set; }
        
        public News()
        {
            InitializeComponent();
        }

        protected override void InitializeDataContext()
        {
            base.InitializeDataContext();
            // These locals hide the fields of the same names. Their initial values do not survive:
            // TryGetValue sets the out variable to null when the key is missing.
            string name = string.Empty;
            string id = string.Empty;
            string uriStringNewsType = string.Empty;
            string uriStringEntityType = string.Empty;

            string mkt = null;

            this.NavigationContext.QueryString.TryGetValue("name", out name);
            this.NavigationContext.QueryString.TryGetValue("id", out id);
            this.NavigationContext.QueryString.TryGetValue("type", out uriStringNewsType);
            this.NavigationContext.QueryString.TryGetValue("entitytype", out uriStringEntityType);
            this.NavigationContext.QueryString.TryGetValue("mkt", out mkt);

            NewsType type;
            // An absent or unrecognized "type" query value falls back to Bedrock rather than
            // failing the page load.
            if (!Enum.TryParse(uriStringNewsType, out type))
            {
                type = NewsType.Bedrock;
            }

            this.isAppBarVisible = false;

            EntityTypes entityType;
            // Only newsCluster and source entities get a visible app bar and a tile manager; for
            // any other or unparsed entity type, pinning stays null.
            if (Enum.TryParse(uriStringEntityType, out entityType))
            {
                if (entityType == EntityTypes.newsCluster || entityType == EntityTypes.source)
                {
                    this.isAppBarVisible = true;

                    // newsCluster pins a rebuilt multi-news URL with the name encoded into two
                    // slots and empty placeholders, while source pins this page's own URI.
                    var multinewsUri = entityType == EntityTypes.newsCluster ? new Uri(string.Format(CultureInfo.InvariantCulture, UrlUtils.MultiNewsPageUrl, WebUtility.UrlEncode(name), WebUtility.UrlEncode(name), uriStringNewsType, entityType, string.Empty, mkt, string.Empty), UriKind.Relative) : new Uri(this.getAbsoluteUri(), UriKind.Relative);

                    // Resolved only on the newsCluster and source branch, so pinning stays null
                    // for every other page and the later null checks are needed.
                    this.pinning = ApplicationService.Container.TryResolveNamed<ITileManager, string, Uri, EntityTypes>(
                        "News",
                        name,
                        multinewsUri,
                        entityType);
                }
            }

            // The view model receives the raw query values, so name, id and mkt may be null here.
            this.DataContext = ApplicationService.Container.ResolveNamed<IPageViewModel, string, string, NewsType, string>("News", name, id, type, mkt);
            this.name = name;
            this.id = id;
            this.newsType = type;
            // If entitytype was absent or unparsed, TryParse has left entityType at the enum's
            // default value, and that value is what gets stored.
            this.entityType = entityType;
            this.market = mkt;

            // Both commands must exist before initializeAppbar runs, because it sets their
            // CanExecuteValue.
            this.AddCommand = new DelegateExecuteCommand(this.Add_Click);
            this.DeleteCommand = new DelegateExecuteCommand(this.Delete_Click);

            this.settings = ApplicationService.Container.Resolve<ISettingsManager>();
            this.initializeAppbar();
        }

        /// <summary>
        /// When the page resumes, the pin state is applied to the app bar again, but only for pages
        /// that have a tile manager.
        /// </summary>
        public override void OnResume()
        {
            if (this.pinning != null)
            {
                EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        private async void initializeAppbar()
        {
            // Favorite state is read before the await. The buttons therefore reflect the state at
            // the time initialization started.
            bool isAdded = this.settings.IsEntityAdded(this.id, this.entityType);
            if (this.entityType == EntityTypes.source)
            {
                var provider = ApplicationService.Container.Resolve<IItemsProvider<SourceModel>, string>(this.market);
                // A null result from the provider becomes an empty list. An unmatched id then
                // gives a null source, which is still serialized.
                var sourceList = (await provider.GetItems(NetworkOptions.None)) ?? new List<SourceModel>();

                var source = sourceList.Where(s => s.Id == this.id).FirstOrDefault();
                
                this.entityMetadata = JsonConvert.SerializeObject(source);
            }

            // On a visible bar, Add is enabled when the entity is not yet a favorite and Delete
            // otherwise. Any other page disables both commands and minimizes the bar.
            if (this.isAppBarVisible)
            {
                this.ToggleFavoriteButtons(!isAdded);
            }
            else
            {
                this.AddCommand.CanExecuteValue = false;
                this.DeleteCommand.CanExecuteValue = false;
                this.appBar.Mode = ApplicationBarMode.Minimized;
            }

            // The page becomes the app bar's binding source so it can bind to AddCommand and
            // DeleteCommand.
            this.appBar.DataContext = this;
        }

        /// <summary>
        /// Stores the entity with its metadata, then swaps the enabled command to Delete.
        /// </summary>
        private void Add_Click()
        {
            this.settings.AddItemToEntity(this.id, this.entityType, this.entityMetadata);
            this.ToggleFavoriteButtons(false);
        }

        /// <summary>
        /// Pinning is only set for newsCluster and source, the only types whose app bar is visible;
        /// a page without it has no tile to unpin.
        /// </summary>
        private void Delete_Click()
        {
            // The favorite is removed first. Any pinned tile is then unpinned, and EnablePinning
            // runs again so the app bar picks up the tile manager's new state.
            this.settings.RemoveItemFromEntity(this.id, this.entityType);
            this.ToggleFavoriteButtons(true);

            if (this.pinning != null && this.pinning.IsPagePinned())
            {
                this.pinning.UnpinPage();
                EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        /// <summary>
        /// The bar is hidden before the base handler runs. Pinning is then enabled only when a tile
        /// manager exists and the bar is visible.
        /// </summary>
        private void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!this.isAppBarVisible)
            {
                this.ApplicationBar.IsVisible = false;
            }

            base.AppBar_OnLoaded(sender, e);

            if (this.pinning != null && this.isAppBarVisible)
            {
                EnablePinning(this.appBar.ApplicationBar, this.pinning);
            }
        }

        /// <summary>
        /// Keeps the two commands mutually exclusive. For example, true enables Add and disables
        /// Delete.
        /// </summary>
        private void ToggleFavoriteButtons(bool showAddButton)
        {
            this.AddCommand.CanExecuteValue = showAddButton;
            this.DeleteCommand.CanExecuteValue = !showAddButton;
        }

        /// <summary>
        /// Pinning an entity also makes it a favorite when it is not one yet. Going through
        /// Add_Click also switches the buttons.
        /// </summary>
        protected override void OnPinned()
        {
            bool itemIsNotAdded = !this.settings.IsEntityAdded(this.id, this.entityType);
            if (itemIsNotAdded)
            {
                this.Add_Click();
            }
        }

        public override string GetImpressionContext()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", "/News");
        }

        public override string GetImpressionType()
        {
            return "NewsPage";
        }

        /// <summary>
        /// Falls back to "NONE" when id is missing, empty or whitespace.
        /// </summary>
        public override string GetContentViewContentId()
        {
            if (!String.IsNullOrWhiteSpace(this.id))
            {
                return this.id;
            }

            return "NONE";
        }

        public override string GetContentViewType()
        {
            return "news";
        }
    }
}

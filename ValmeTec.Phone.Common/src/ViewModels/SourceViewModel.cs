namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Utils;
    using Microsoft.Practices.Mobile.ContainerModel;

    /// <summary>
    /// View model for one news source: display fields, navigation to the page for its type, and
    /// context menu commands to delete, pin or unpin it.
    /// </summary>
    public sealed class SourceViewModel : ViewModelBase
    {
        private string displayName;
        private string logo;
        private string description;
        private string id;
        private bool canPin;
        private bool canUnPin;
        /// <summary>
        /// Public field, so setting it does not raise change notification; navigation is built from
        /// it once in the constructor.
        /// </summary>
        public SourceType Type;
        private string Region;

        /// <summary>
        /// Gets or sets Display Name
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
            set { this.SetProperty(ref this.displayName, value); }
        }

        /// <summary>
        /// Gets or sets Logo
        /// </summary>
        public string Logo
        {
            get { return this.logo; }
            set { this.SetProperty(ref this.logo, value); }
        }

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.SetProperty(ref this.description, value); }
        }

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        public string Id
        {
            get { return this.id; }
            set { this.SetProperty(ref this.id, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we can pin this source.
        /// </summary>
        public bool CanPin
        {
            get { return this.canPin; }
            set { this.SetProperty(ref this.canPin, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we can unpin this source.
        /// </summary>
        public bool CanUnPin
        {
            get { return this.canUnPin; }
            set { this.SetProperty(ref this.canUnPin, value); }
        }

        /// <summary>
        /// Gets Source Model
        /// </summary> 
        public SourceModel Source { get; private set; }

        /// <summary>
        /// Gets default navigation command
        /// </summary>
        public RelayCommand Navigate { get; private set; }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public RelayCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Gets the pin command.
        /// </summary>
        public RelayCommand PinCommand { get; private set; }

        /// <summary>
        /// Gets the unpin command.
        /// </summary>
        public RelayCommand UnPinCommand { get; private set; }

        /// <summary>
        /// Gets the query string for navigation.
        /// </summary>
        public string QueryString { get; private set; }

        /// <summary>
        /// Overriding equals to ensure that only one source with a given ID can be present in the sources list.
        /// </summary>
        /// <param name="other">object to be compared</param>
        /// <returns>true if both objects are one and the same</returns>
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            SourceViewModel o = other as SourceViewModel;
            if (o == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.Id))
            {
                return base.Equals(other);
            }

            return this.Id.Equals(o.Id, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Overrides the GetHashCode function to call GetHashCode on ID.
        /// </summary>
        /// <returns>hash code of id.</returns>
        public override int GetHashCode()
        {
            // Hashes the Id with the same case-insensitive comparison that Equals uses; without an
            // Id, falls back to the reference hash, matching the fallback in Equals.
            if (string.IsNullOrWhiteSpace(this.Id))
            {
                return base.GetHashCode();
            }

            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.Id);
        }

        /// <summary>
        /// Updates the CanPin and CanUnpin properties.
        /// </summary>
        /// <param name="isPinned">true if this source is pinned</param>
        public void UpdatePinState(bool isPinned)
        {
            // The two flags are always opposite, so only one of pin and unpin is offered at a
            // time.
            this.CanPin = !isPinned;
            this.CanUnPin = isPinned;
        }

        /// <summary>
        /// Builds the context menu commands from actions keyed "Delete", "Pin" and "UnPin". The
        /// indexer throws if any key is absent; a null action leaves that command unset.
        /// </summary>
        public void SetContextMenuCommands(Dictionary<string, Action<SourceViewModel>> actionDictionary)
        {
            if (actionDictionary != null)
            {
                Action<SourceViewModel> deleteAction = actionDictionary["Delete"];
                if (deleteAction != null)
                {
                    this.DeleteCommand = new RelayCommand(
                        (object item) =>
                        {
                            ApplicationService.InstrumentationService.LogUserAction("SourceListPanel", "ContextMenu", "DeleteItem");
                            // Each command logs the user action before running the handler,
                            // passing this view model as the target.
                            deleteAction(this);
                        });
                }

                Action<SourceViewModel> pinAction = actionDictionary["Pin"];
                if (pinAction != null)
                {
                    this.PinCommand = new RelayCommand(
                        (object item) =>
                        {
                            ApplicationService.InstrumentationService.LogUserAction("SourceListPanel", "ContextMenu", "PinItem");
                            pinAction(this);
                        });
                }

                Action<SourceViewModel> unpinAction = actionDictionary["UnPin"];
                if (unpinAction != null)
                {
                    this.UnPinCommand = new RelayCommand(
                        (object item) =>
                        {
                            ApplicationService.InstrumentationService.LogUserAction("SourceListPanel", "ContextMenu", "UnPinItem");
                            unpinAction(this);
                        });
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the SourceViewModel class. 
        /// </summary>
        /// <param name="source">SourceModel</param>
        public SourceViewModel(SourceModel source)
        {
            // Fields are copied before InitializeNavigate because the query string is built from
            // DisplayName, Id, Type and Region.
            this.Source = source;
            this.DisplayName = source.Name;
            this.Logo = source.Logo;
            this.Description = source.Description;
            this.Id = source.Id;
            this.Type = source.Type;
            this.Region = source.Region;
            this.InitializeNavigate();
        }

        /// <summary>
        /// Creates default navigation command
        /// Default behavior
        /// RSS - Multi News Page
        /// BDI - News Page
        /// Featured - Pano Page
        /// </summary>
        private void InitializeNavigate()
        {
            // Resolved from the global container, so the container must be set up before any
            // source view model is created.
            INavigationService navigation = ApplicationService.Container.Resolve<INavigationService>();
            // For any other type, QueryString and Navigate stay null and the pin check matches no
            // tile.
            switch (this.Type)
            {
                case SourceType.Featured:
                    // Featured sources open the partner page, identified by Id and Region.
                    this.QueryString = string.Format(CultureInfo.InvariantCulture, UrlUtils.PartnerPanoPageUrl, this.Id, this.Region);

                    this.Navigate = new RelayCommand(
                        m => navigation.Navigate(this.QueryString, "SourcesPanel"));
                    break;

                case SourceType.BDI:
                    // Name and Id are url-encoded because they become query values; Region is
                    // inserted unencoded.
                    this.QueryString = string.Format(
                        CultureInfo.InvariantCulture,
                        UrlUtils.NewsPageUrl,
                        WebUtility.UrlEncode(this.DisplayName),
                        WebUtility.UrlEncode(this.Id),
                        NewsType.BDISource,
                        EntityTypes.source,
                        this.Region);

                    this.Navigate = new RelayCommand(
                        m => navigation.Navigate(this.QueryString, "SourcesPanel"));
                    
                    break;
                    
                case SourceType.RSS:
                    // RSS sources also pass their feed names and feed urls, encoded, for the page
                    // that merges several feeds.
                    this.QueryString = string.Format(
                        CultureInfo.InvariantCulture,
                        UrlUtils.MultiNewsPageUrl,
                        WebUtility.UrlEncode(this.DisplayName),
                        WebUtility.UrlEncode(this.Id),
                        NewsType.RSSSource,
                        EntityTypes.source,
                        WebUtility.UrlEncode(Source.RssNames),
                        this.Region,
                        WebUtility.UrlEncode(Source.RssFeeds));

                    this.Navigate = new RelayCommand(
                        m => navigation.Navigate(this.QueryString, "SourcesPanel"));

                    break;
            }

            // Must run after QueryString is set, since the pinned check compares tile uris with
            // it.
            this.UpdatePinState(this.IsSourcePinned());
        }

        /// <summary>
        /// Determines if a source is pinned.
        /// </summary>
        /// <returns>True if a tile has been pinned for a given source </returns>
        public bool IsSourcePinned()
        {
            // A source counts as pinned when a start screen tile's navigation uri equals
            // QueryString, ignoring case, so the query string format must match the one used when
            // pinning.
            Microsoft.Phone.Shell.ShellTile activeTile = null;

            activeTile = Microsoft.Phone.Shell.ShellTile.ActiveTiles.FirstOrDefault(
                x => string.Compare(x.NavigationUri.ToString(), this.QueryString, StringComparison.OrdinalIgnoreCase) == 0);

            // If the tile to be created is currently not active, this property will be empty or null
            return activeTile != null;
        }
    }
}

/*
 * Shows a titled list of entities fetched through a provider and, when enabled, adds one ad item
 * to each freshly fetched list. The constructor that takes navigation, and ResetTitle, build a
 * query string from the title and Id and wire ReadMore to navigate to it. Items come from the base
 * panel's fetch, which calls GetItemViewModel for each model and then ItemsFetched, where the ad
 * is added.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.ViewModels
{
    public class EntityListPanel : ItemsPanel<EntityViewModel, EntityModel>
    {
        INavigationService navigation;

        bool moreItemsToRead;

        public bool MoreItemsToRead
        {
            get { return this.moreItemsToRead; }
            set { SetProperty( ref this.moreItemsToRead, value, "MoreItemsToRead" ); }
        }

        private bool isAdEnabled;

        public bool IsAdEnabled
        {
            get { return this.isAdEnabled; }

            set { SetProperty<bool>( ref this.isAdEnabled, value, "IsAdEnabled" ); }
        }

        private AdContext adLocation;

        public AdContext AdLocation
        {
            get { return this.adLocation; }

            set { SetProperty<AdContext>( ref this.adLocation, value, "AdLocation" ); }
        }

        public RelayCommand ReadMore { get; set; }

        public string QueryString { get; set; }

        /// <summary>
        /// Panels built without navigation report MoreItemsToRead as false and leave ReadMore and
        /// QueryString unset.
        /// </summary>
        public EntityListPanel( IItemsProvider<EntityModel> provider, string title, string id = null,
            bool prefetch = false ) : base( provider, prefetch )
        {
            Id = id;
            Title = title;
            MoreItemsToRead = false;
        }

        public EntityListPanel( IItemsProvider<EntityModel> provider, INavigationService navigation, string title,
            string id = null, bool prefetch = false ) : this( provider, title, id, prefetch )
        {
            this.navigation = navigation;
            // The title is URL-encoded before formatting, while the id is inserted as given, and
            // the last three format arguments fill their slots with empty strings.
            this.QueryString = String.Format( CultureInfo.InvariantCulture, UrlUtils.MultiNewsPageUrl,
                WebUtility.UrlEncode( title ), id, NewsType.Bedrock, EntityTypes.unknown, string.Empty, string.Empty,
                string.Empty );
            // The lambda reads QueryString when it runs, not when it is created, so a later change
            // to QueryString also changes where this command goes.
            this.ReadMore = new RelayCommand( ( c ) => { navigation.Navigate( this.QueryString, "Navigation" ); } );
            MoreItemsToRead = true;
        }

        public void ResetTitle( string title )
        {
            Title = title;
            this.QueryString = String.Format( CultureInfo.InvariantCulture, UrlUtils.MultiNewsPageUrl,
                WebUtility.UrlEncode( title ), Id, NewsType.Bedrock, EntityTypes.unknown, string.Empty, string.Empty,
                string.Empty );
            // This command reads the navigation field rather than a constructor argument; like the
            // constructor's command, it reads QueryString only when it runs.
            this.ReadMore = new RelayCommand( ( c ) => { navigation.Navigate( this.QueryString, "Navigation" ); } );
        }

        protected override EntityViewModel GetItemViewModel( EntityModel item )
        {
            // Stamping the panel Id onto each model, including the ad model built in InjectAd,
            // gives every view model this panel's Id as its context.
            item.Context = this.Id;
            return EntityViewModelFactory.CreateEntityViewModel( ApplicationService.Container, item );
        }

        protected override async Task ItemsFetched()
        {
            // This runs after the base class has replaced Items with the newly fetched list, so
            // the ad lands in the new collection.
            await InjectAd();
        }

        private async Task InjectAd()
        {
            if (this.isAdEnabled)
            {
                IAdService adService = ApplicationService.Container.Resolve<IAdService>();
                // Every AdLocation other than Cluster falls back to the L2 context.
                AdContext context = AdContext.L2;

                if (this.AdLocation == AdContext.Cluster)
                {
                    context = AdContext.Cluster;
                }

                // A null result leaves the list unchanged.
                var ad = await adService.GetAdAsync( context, this.Id );

                if (ad != null)
                {
                    EntityModel model = new EntityModel();
                    model.Type = EntityType.Ad;
                    model.Data = ad;
                    EntityViewModel viewModel = GetItemViewModel( model );
                    if (context == AdContext.Cluster)
                    {
                        viewModel.Type = NewsItemType.NSEAd;
                    }

                    // Negative positions clamp to the top, and positions at or past the end
                    // append. With 5 items, Position -2 inserts at index 0, Position 3 inserts
                    // before the fourth item and Position 8 appends at index 5.
                    int position = (ad.Position < 0) ? 0 : ad.Position;
                    if (position < Items.Count)
                    {
                        Items.Insert( position, viewModel );
                    }
                    else
                    {
                        Items.Add( viewModel );
                    }
                }
            }
        }
    }
}

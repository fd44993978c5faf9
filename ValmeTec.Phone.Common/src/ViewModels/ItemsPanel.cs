/*
 * Keeps a filtered list of view models built from a provider's models and ties its loading to the
 * panel lifecycle. Each fetch asks the provider for models, keeps those the predicate accepts,
 * maps them through the derived class's GetItemViewModel, swaps in a new Items collection and then
 * calls ItemsFetched. Load, refresh and prefetch all go through that fetch. A prefetched flag lets
 * PanelLoad skip a second fetch, and Virtualize clears the list and the flag so that the next
 * Realize fetches again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.ViewModels
{
    public abstract class ItemsPanel<TViewModel, TModel> : PanelBase, IVirtualized
    {
        private bool prefetched = false;

        protected IItemsProvider<TModel> itemsProvider;

        ObservableCollection<TViewModel> items;

        public bool IsVirtualized { get; set; }

        public ObservableCollection<TViewModel> Items
        {
            get { return this.items; }

            // Moving the CollectionChanged handler from the old collection to the new one means
            // OnCollectionChangedOverride sees changes only from the current list. Items passed to
            // a new collection's constructor raise no CollectionChanged, because the handler is
            // attached afterwards.
            private set
            {
                if (this.items != null)
                {
                    this.items.CollectionChanged -= this.OnCollectionChanged;
                }

                this.SetProperty( ref this.items, value, "Items" );

                if (value != null)
                {
                    value.CollectionChanged += this.OnCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Accepts every model. The public constructors all replace it, using an accept-all lambda
        /// unless a predicate is passed.
        /// </summary>
        private Predicate<TModel> predicate = delegate
        {
            return true;
        };

        private bool ShouldPrefetch { get; set; }

        /// <summary>
        /// Every public constructor ends up here, so Items is never null after construction and
        /// panels start out virtualized.
        /// </summary>
        protected ItemsPanel() : base( true )
        {
            IsVirtualized = true;
            this.Items = new ObservableCollection<TViewModel>();
        }

        public ItemsPanel( IItemsProvider<TModel> provider ) : this( provider, item => true )
        {
        }

        /// <summary>
        /// Only this constructor can turn on ShouldPrefetch. The others leave it false, so
        /// Prefetch(true) does nothing for them.
        /// </summary>
        public ItemsPanel( IItemsProvider<TModel> provider, bool shouldPrefetch ) : this( provider, item => true )
        {
            this.ShouldPrefetch = shouldPrefetch;
        }

        public ItemsPanel( IItemsProvider<TModel> provider, Predicate<TModel> predicate ) : this()
        {
            this.itemsProvider = provider;
            this.predicate = predicate;
        }

        protected abstract TViewModel GetItemViewModel( TModel item );

        protected Task GetItems( NetworkOptions networkOptions =
            NetworkOptions.None )
        {
            return GetItems( this.predicate, networkOptions );
        }

        protected async Task GetItems( Predicate<TModel> predicate, NetworkOptions networkOptions = NetworkOptions.None )
        {
            // The ObservableCollection constructor enumerates the query at once, so
            // GetItemViewModel runs for each accepted model before Items is replaced.
            IEnumerable<TViewModel> vms = ( await itemsProvider.GetItems( networkOptions ) ).Where( m => predicate( m ) )
                .Select( m => GetItemViewModel( m ) );
            Items = new ObservableCollection<TViewModel>( vms );

            await ItemsFetched();
        }

        public override async void PanelLoad()
        {
            // When Prefetch(true) has already loaded the panel, the fetch is skipped and only the
            // empty-result check runs.
            if (!prefetched)
            {
                await Prefetch( false );
            }

            // When the state is Ready but the list is empty, the panel is shown as NoResults
            // instead of as an empty list.
            if (this.State == PanelState.Ready && this.Items.Count == 0)
            {
                this.State = PanelState.NoResults;
            }
        }

        public override async void PanelRefresh()
        {
            // Refresh always fetches with BypassCache and does not touch the prefetched flag.
            await NetworkPanelRefreshWrapper(() => GetItems( NetworkOptions.BypassCache ) );

            if (this.State == PanelState.Ready && this.Items.Count == 0)
            {
                this.State = PanelState.NoResults;
            }
        }

        protected virtual async Task ItemsFetched()
        {
        }

        protected virtual void PanelVirtualized()
        {
        }

        public void Realize()
        {
            // PanelLoad is async void and is not awaited, so IsVirtualized becomes false before
            // the fetch finishes.
            this.PanelLoad();
            IsVirtualized = false;
        }

        public void Virtualize()
        {
            // Clear raises CollectionChanged, so OnCollectionChangedOverride sees the reset.
            // Clearing prefetched makes the next PanelLoad fetch again.
            this.Items.Clear();
            this.prefetched = false;
            IsVirtualized = true;
            this.PanelVirtualized();
        }

        public async Task Prefetch( bool prefetch )
        {
            if (prefetch)
            {
                // With ShouldPrefetch set, a prefetch runs the first time and again whenever the
                // list is empty, for example after an earlier fetch returned nothing.
                if (this.ShouldPrefetch && (!this.prefetched || this.Items.Count == 0))
                {
                    await NetworkPanelLoadWrapper( () => GetItems() );
                    this.prefetched = true;
                }
            }
            else
            {
                // Loading without prefetch always fetches but leaves prefetched unchanged.
                await NetworkPanelLoadWrapper( () => GetItems() );
            }
        }

        public async Task Prefetch()
        {
            await Prefetch( true );
        }

        void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            this.OnCollectionChangedOverride( sender, e );
        }

        /// <summary>
        /// Allows derived classes to override the implementation of OnCollectionChanged.
        /// (In single inheritance interfaces CollectionChanged event cannot be "overridden".)
        /// </summary>
        protected virtual void OnCollectionChangedOverride( object sender, NotifyCollectionChangedEventArgs e )
        {
        }
    }
}

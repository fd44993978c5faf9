/*
 * Shows provider-supplied data as grouped lists and keeps it current with a dispatcher timer.
 * Loading and refreshing both go through FetchAndRenderTask, which asks the provider for a model
 * and, when its Etag differs from the stored one, merges it into the bound collections in place.
 * Each load or refresh cancels the previous CancellationTokenSource and creates a new one, so a
 * late result from an older call is dropped. Focus starts the timer from ComputeRefreshInterval,
 * as do OnResume and OnReturn while InFocus is set, and each finished refresh restarts it; Blur
 * and OnSuspend stop it and cancel pending work.
 */
namespace ValmeTec.Phone.Common.GenericListPanel
{
    using ValmeTec.Phone.Common.GenericListPanel.Models;
    using ValmeTec.Phone.Common.GenericListPanel.Providers;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Controls;
    using Platform.Logging;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    /// <summary>
    /// A Panel that display a group of data grouped by some criteria
    /// </summary>
    public class GenericListPanel : PanelBase, IVirtualized, IFocusable
    {
        #region Fields
        /// <summary>
        /// Shared by LoadTask and RefreshTask and replaced on every call, so the previous call's
        /// source is cancelled and its fetched model is ignored.
        /// </summary>
        private CancellationTokenSource tokenSource;
        protected IGenericListPanelProvider panelProvider;
        /// <summary>
        /// Created lazily by StartRefreshTimer and reused afterwards, with Refresh attached as its
        /// Tick handler.
        /// </summary>
        protected DispatcherTimer timer;
        private string header;
        private string footer;
        private ObservableCollection<GenericListPanelItemGroup> itemGroups;
        /// <summary>
        /// MinValue means nothing has been fetched yet, and ComputeRefreshInterval then returns the
        /// full interval without subtracting elapsed time.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;
        private static int refreshIntervalOnInvalid = 60; // 1 minutes if there is no valid max-age
        private static int refreshIntervalMinimum = 5; // 5 seconds to refresh when initial load
        private static int refreshIntervalOnError = 300; // 5 minutes if couldn't refresh correctly
        /// <summary>
        /// Seconds taken from the last merged model; until a model arrives it stays -1, which
        /// ComputeRefreshInterval treats as having no valid max-age.
        /// </summary>
        private int maxAge = -1;
        /// <summary>
        /// Etag of the last merged model; FetchAndRenderTask calls RefreshData only when the new
        /// model's Etag differs from it.
        /// </summary>
        private string etag = string.Empty;

        /// <summary>
        /// The flag that indicates the first time refresh as false
        /// </summary>
        protected bool isFirstRefresh = true;
        #endregion

        #region Properties

        /// <summary>
        /// Stays true until a LoadTask finishes without being cancelled; while it is true, Realize
        /// and Prefetch trigger a load.
        /// </summary>
        public bool IsVirtualized { get; set; }

        /// <summary>
        /// Set by Focus and Blur, and checked by OnResume, OnReturn and OnConnected before they
        /// restart the timer or refresh.
        /// </summary>
        public bool InFocus { get; set; }
        #endregion

        #region Construstor
        public GenericListPanel(IGenericListPanelProvider provider, string panelTitle)
            : base(bindStateToProgress: true)
        {
            IsVirtualized = true;
            Title = panelTitle;
            panelProvider = provider;
            State = PanelState.NoResults;
        }
        #endregion

        /// <summary>
        /// Set from each merged model; the view template scrolls the list to this item when the
        /// list loads.
        /// </summary>
        public IGenericListPanelItem ProminentItem { get; set; }

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                SetProperty(ref this.header, value);
            }
        }

        public string Footer
        {
            get
            {
                return this.footer;
            }
            set
            {
                SetProperty(ref this.footer, value);
            }
        }

        /// <summary>
        /// Replaced wholesale only when the current or the incoming groups are null; otherwise
        /// RefreshData edits this collection in place.
        /// </summary>
        public ObservableCollection<GenericListPanelItemGroup> ItemGroups
        {
            get
            {
                return this.itemGroups;
            }
            set
            {
                SetProperty(ref this.itemGroups, value);
            }
        }

        #region PanelBase members
        public override void PanelLoad()
        {
            base.PanelLoad();
            base.NetworkPanelLoadWrapper(() => this.LoadTask());
        }
        public override void PanelRefresh()
        {
            base.PanelRefresh();
            // A manual refresh passes BypassCache, while timer ticks and reconnection use the
            // default NetworkOptions.None.
            base.NetworkPanelLoadWrapper(() => this.RefreshTask(NetworkOptions.BypassCache));
        }
        #endregion

        public virtual void Focus()
        {
            InFocus = true;
            // ComputeRefreshInterval subtracts the time since the last update, so refocusing
            // shortly after a refresh waits only for the remainder.
            StartRefreshTimer(ComputeRefreshInterval());
        }

        public virtual void Blur()
        {
            InFocus = false;
            // Stops the timer and cancels any in-flight fetch, so that fetch's result is
            // discarded.
            Suspend();
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            Suspend();
        }

        public override void OnResume()
        {
            base.OnResume();
            if (InFocus)
            {
                StartRefreshTimer(ComputeRefreshInterval());
            }
        }

        public override void OnReturn()
        {
            base.OnReturn();
            if (InFocus)
            {
                StartRefreshTimer(ComputeRefreshInterval());
            }
        }

        public void Realize()
        {
            if (IsVirtualized)
            {
                this.PanelLoad();
            }
        }

        public void Virtualize()
        {
            // Do nothing when virtualized
        }

        public Task Prefetch()
        {
            if (IsVirtualized)
            {
                return base.NetworkPanelLoadWrapper(delegate
                {
                    // Only Load the panel
                    return this.LoadTask();
                });
            }
            // Returns null rather than a completed Task once the panel has loaded, so callers must
            // check before awaiting.
            return null;
        }

        public override void OnConnected()
        {
            if (InFocus)
            {
                // Only the focused panel refreshes on reconnection; RefreshAsync then restarts its
                // timer.
                base.NetworkPanelRefreshWrapper(() => this.RefreshTask());
            }
        }

        protected virtual void Suspend()
        {
            StopRefreshTimer();
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
        }

        /// <summary>
        /// Returns the number of seconds until the next auto refresh, or -1 to keep the timer off.
        /// A Ready panel with no valid max-age gets 5 s the first time and 300 s afterwards.
        /// Otherwise the interval is the larger of maxAge and GetDefaultInterval. Example: maxAge
        /// 120 and the default 60 give 120; if the last update was 45.5 s ago, the result is
        /// ceil(74.5) = 75, and once 120 s have passed it is 0.
        /// </summary>
        protected virtual int ComputeRefreshInterval()
        {
            if (!ShouldAutoRefresh())
            {
                return -1;
            }

            int interval = refreshIntervalOnInvalid;
            if (State == PanelState.Ready && maxAge < 0)
            {
                if (isFirstRefresh)
                {
                    interval = refreshIntervalMinimum;
                    // Cleared here, so only the first computation that reaches this branch uses
                    // the short interval.
                    isFirstRefresh = false;
                }
                else
                {
                    interval = refreshIntervalOnError;
                }
            }
            else
            {
                // Also taken when State is not Ready; with maxAge still -1, the default of 60
                // wins.
                interval = Math.Max(maxAge, GetDefaultInterval());
            }

            if (lastUpdateTime == DateTime.MinValue)
            {
                return interval;
            }
            double elapse = (DateTime.Now - lastUpdateTime).TotalSeconds;
            return elapse >= interval ? 0 : (int)Math.Ceiling(interval - elapse);
        }

        /// <summary>
        /// Default tick interval to update the panel.
        /// </summary>
        /// <returns>The default update interval in seconds.</returns>
        protected virtual int GetDefaultInterval()
        {
            return 60;
        }

        /// <summary>
        /// Tick handler; the timer keeps running until RefreshAsync stops it at the start of the
        /// fetch.
        /// </summary>
        protected virtual void Refresh(object sender, EventArgs e)
        {
            base.NetworkPanelRefreshWrapper(() => this.RefreshTask());
        }

        /// <summary>
        /// Unlike RefreshAsync, this starts no timer and lets fetch errors propagate, leaving
        /// IsVirtualized true so a later Realize or Prefetch tries again.
        /// </summary>
        protected virtual async Task LoadTask()
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
            tokenSource = new CancellationTokenSource();
            await FetchAndRenderTask(this.tokenSource);
            if (!tokenSource.IsCancellationRequested)
            {
                // In the case that we need to load this panel more than once
                // ex. when the Etag Changed
                IsVirtualized = false;
            }
        }

        /// <summary>
        /// The main body of the panel
        /// </summary>
        protected virtual async Task RefreshTask(NetworkOptions isForceRefresh = NetworkOptions.None)
        {
            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }
            tokenSource = new CancellationTokenSource();
            await RefreshAsync(this.tokenSource, isForceRefresh);
        }

        protected virtual async Task RefreshAsync(CancellationTokenSource tokenSource, NetworkOptions isForceRefresh = NetworkOptions.None)
        {
            // Stopping first keeps timer ticks from starting overlapping refreshes while this
            // fetch is pending.
            StopRefreshTimer();
            try
            {
                await FetchAndRenderTask(tokenSource, isForceRefresh);
            }
            catch
            {
                // A cancelled refresh was superseded or suspended, so no retry timer is started
                // for it; otherwise a retry is scheduled after 300 s. The exception is rethrown
                // either way.
                if (!tokenSource.IsCancellationRequested && ShouldAutoRefresh())
                {
                    StartRefreshTimer(refreshIntervalOnError);
                }
                throw;
            }
            if (!tokenSource.IsCancellationRequested)
            {
                // Turn on the auto refresh timer when the panel is fully processed.
                StartRefreshTimer(ComputeRefreshInterval());
            }
        }

        /// <summary>
        /// Any exception, including one from the provider, is rethrown wrapped, with the original
        /// as its InnerException.
        /// </summary>
        protected virtual async Task FetchAndRenderTask(CancellationTokenSource tokenSource, NetworkOptions isForceRefresh = NetworkOptions.None)
        {
            try
            {
                // Get new object from the provider
                GenericListPanelModel model = await this.panelProvider.GetModel(isForceRefresh);
                // A newer call or Suspend cancelled this one while it waited; returning here skips
                // the merge and leaves lastUpdateTime unchanged.
                if (tokenSource.IsCancellationRequested)
                {
                    return;
                }
                if (model.Etag != etag)
                {
                    RefreshData(model);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in loading data", e);
            }

            // Recorded even when the Etag matched and nothing was merged, which pushes back the
            // next computed refresh.
            lastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Whether auto refresh should be running in the background.
        /// </summary>
        /// <returns>true for auto refresh; false otherwise.</returns>
        protected virtual bool ShouldAutoRefresh()
        {
            return true;
        }

        /// <summary>
        /// Merges position by position, so existing collection objects stay bound and only changed
        /// slots raise change notifications. Example: for a current group of 5 items and a new one
        /// of 3, items 0 to 2 are replaced where HashCode differs, nothing is added, and the while
        /// loop removes index 3 twice.
        /// </summary>
        private void RefreshData(GenericListPanelModel model)
        {
            Header = model.Header;
            Footer = model.Footer;
            if (this.ItemGroups != null && model.ItemGroups != null)
            {
                int minGroupCount = Math.Min(this.ItemGroups.Count, model.ItemGroups.Count);
                int g;
                for (g = 0; g < minGroupCount; g++)
                {
                    // Replaces the header when exactly one side is null, or when both exist with
                    // different HashCode values.
                    if ((this.ItemGroups[g].GroupHeader == null && model.ItemGroups[g].GroupHeader != null) ||
                        (this.ItemGroups[g].GroupHeader != null && model.ItemGroups[g].GroupHeader == null) ||
                        (this.ItemGroups[g].GroupHeader != null && model.ItemGroups[g].GroupHeader != null && this.ItemGroups[g].GroupHeader.HashCode != model.ItemGroups[g].GroupHeader.HashCode))
                    {
                        this.ItemGroups[g].GroupHeader = model.ItemGroups[g].GroupHeader;
                    }
                    // update item inside if there are changes
                    int minItemCount = Math.Min(this.ItemGroups[g].Count, model.ItemGroups[g].Count);
                    int i;
                    for (i = 0; i < minItemCount; i++)
                    {
                        // if the hashcode is changed, replace item in the actual list
                        if (this.ItemGroups[g][i].HashCode != model.ItemGroups[g][i].HashCode)
                        {
                            this.ItemGroups[g][i] = model.ItemGroups[g][i];
                        }
                    }
                    // add all the new items to the existing items
                    for (; i < model.ItemGroups[g].Count; i++)
                    {
                        this.ItemGroups[g].Add(model.ItemGroups[g][i]);
                    }
                    // remove all the items beyond the new item count
                    while (i != this.ItemGroups[g].Count)
                    {
                        this.ItemGroups[g].RemoveAt(i);
                    }
                }
                // add all new groups
                for (; g < model.ItemGroups.Count; g++)
                {
                    this.ItemGroups.Add(model.ItemGroups[g]);
                }
                // remove all old groups
                while (g != this.ItemGroups.Count)
                {
                    this.ItemGroups.RemoveAt(g);
                }
            }
            else
            {
                // If model.ItemGroups is null, this clears the list.
                this.ItemGroups = model.ItemGroups;
            }
            ProminentItem = model.ProminentItem;
            // Stored after the merge, so the next ComputeRefreshInterval sees the new max-age.
            maxAge = model.MaxAge;
            etag = model.Etag;
        }

        /// <summary>
        /// The time is in seconds; a negative value, which ComputeRefreshInterval returns when auto
        /// refresh is off, leaves the timer as it is.
        /// </summary>
        private void StartRefreshTimer(int time)
        {
            if (time < 0)
            {
                return;
            }

            if (timer == null)
            {
                timer = new DispatcherTimer();
            }
            else
            {
                // Detached before reattaching, so repeated starts do not stack handlers and
                // Refresh runs once per tick.
                timer.Tick -= Refresh;
            }
            timer.Interval = new TimeSpan(0, 0, time);
            timer.Tick += Refresh;
            timer.Start();
        }
        private void StopRefreshTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Refresh;
            }
        }
    }
}

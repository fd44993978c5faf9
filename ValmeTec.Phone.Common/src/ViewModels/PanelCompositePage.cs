using ValmeTec.Phone.Common.Providers;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides base functionality for a composite page which contains only panels.
    /// </summary>
    public class PanelCompositePage : PageBase
    {
        private ICompositePageMetadataProvider provider;
        private int selectedPanelIndex;

        /// <summary>
        /// Gets the collection of panels on this page.
        /// </summary>
        /// <value>
        /// The collection of panels.
        /// </value>
        public ObservableCollection<object> Panels
        {
            get; private set;
        }

        /// <summary>
        ///  Gets or sets the index of the selected panel.
        /// </summary>
        /// <value>
        /// The index of the selected panel.
        /// </value>
        public int SelectedPanelIndex
        {
            get { return selectedPanelIndex; }
            set
            {
                this.SetProperty(ref selectedPanelIndex, value, "SelectedPanelIndex");
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PanelCompositePage" /> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public PanelCompositePage(ICompositePageMetadataProvider provider)
            : this(provider, string.Empty)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelCompositePage" /> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="title">The title.</param>
        public PanelCompositePage(ICompositePageMetadataProvider provider, string title)
            : base(true)
        {
            this.provider = provider;
            this.Title = title;

            // Created before loading starts so the view and the proxies always have a collection
            // to bind or add to, even while the provider is still loading or has failed.
            this.Panels = new ObservableCollection<object>();

            // Fire-and-forget: the constructor returns while loading continues, and any failure is
            // caught inside and shown through State rather than thrown to the caller.
            this.InitializeAsync();
        }

        /// <summary>
        /// Loads the metadata from provider and initializes the page.
        /// </summary>
        private async void InitializeAsync()
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            this.pageLogger.LogInfo("Load start");
            this.State = PageState.Loading;
            try
            {
                // Panels are added only after this await completes, so on failure the collection
                // keeps whatever it held before.
                CompositePageMetadata metadata = await this.provider.GetMetadataAsync();
                if (!string.IsNullOrEmpty(metadata.Title))
                {
                    this.Title = metadata.Title;
                }
                // Panels are appended; a reload clears the collection first.
                foreach (IPanelViewModel panel in metadata.Panels)
                {
                    this.Panels.Add(panel);
                }

                // Runs after every panel is added, so overrides can search the complete collection
                // for the panel to select.
                this.UpdateSelectedPanelIndex();
                this.State = PageState.Ready;
                this.pageLogger.LogInfo("Load successful");
            }
            catch (Exception exception)
            {
                // The network check chooses between a plain error and a network error, letting the
                // page tell a lost connection apart from other load failures.
                this.State = Platform.Networking.NetworkManager.Instance.IsNetworkAvailable ? PageState.Error : PageState.OfflineError;
                this.pageLogger.LogException("Load exception", exception);
            }

            timer.Stop();
            this.pageLogger.LogPerf(string.Format("Load finished in: {0} milliseconds", timer.ElapsedMilliseconds));
        }

        public override void PageReload()
        {
            base.PageReload();
            // Starts a new load after the base reload, with the panels loaded before cleared.
            this.Panels.Clear();
            this.InitializeAsync();
        }

        /// <summary>
        /// Updates the index of the selected panel.
        /// </summary>
        protected virtual void UpdateSelectedPanelIndex()
        {

        }

        #region INavigationTarget Members
        public override void OnReturn()
        {
            base.OnReturn();

            AppGlobals globals = ApplicationService.Container.Resolve<AppGlobals>();
            // The flag is reset before the refresh so it takes effect on one return only.
            if (globals.RefreshCurrentPanelOnReturn)
            {
                globals.RefreshCurrentPanelOnReturn = false;
                // The bounds check covers a negative index and an empty or shorter collection,
                // since the index may not match the panels loaded.
                if (this.SelectedPanelIndex >= 0 && this.SelectedPanelIndex < this.Panels.Count)
                {
                    PanelBase panel = this.Panels[this.SelectedPanelIndex] as PanelBase;
                    if (panel != null)
                    {
                        panel.PanelRefresh();
                    }
                }
            }
            
            foreach (object obj in this.Panels)
            {
                INavigationTarget target = obj as INavigationTarget;
                if (target != null)
                {
                    target.OnReturn();
                }
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            foreach (object obj in this.Panels)
            {
                INavigationTarget target = obj as INavigationTarget;
                if (target != null)
                {
                    target.OnResume();
                }
            }

            // A page whose load failed tries loading again when the app resumes; one still loading
            // is left to finish.
            this.RefreshIfError();
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            foreach (object obj in this.Panels)
            {
                INavigationTarget target = obj as INavigationTarget;
                if (target != null)
                {
                    target.OnSuspend();
                }
            }
        }

        public override void OnConnected()
        {
            base.OnConnected();
            foreach (object obj in this.Panels)
            {
                INavigationTarget target = obj as INavigationTarget;
                if (target != null)
                {
                    target.OnConnected();
                }
            }

            // Regaining the connection retries a load that ended in error.
            this.RefreshIfError();
        }

        public override void OnDisconnected()
        {
            base.OnDisconnected();
            foreach (object obj in this.Panels)
            {
                INavigationTarget target = obj as INavigationTarget;
                if (target != null)
                {
                    target.OnDisconnected();
                }
            }
        }

        private void RefreshIfError()
        {
            // Ready and Loading are left alone: a load in progress is not started a second time,
            // since both loads would append their panels and every panel would show twice.
            if (this.State != PageState.Ready && this.State != PageState.Loading)
            {
                this.InitializeAsync();
            }
        }
        #endregion
    }
}

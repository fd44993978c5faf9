namespace ValmeTec.Phone.Common.ViewModels
{
    using Platform;
    using Platform.Logging;

    /// <summary>
    /// Base class for all page they should inherit from this class.
    /// This must not be IOC configured. Must be instantiated by Applitidue
    /// </summary>
    public abstract class PageBase : ViewModelBase, IPageViewModel
    {
        /// <summary>
        /// local page logger
        /// </summary>
        protected ILoggingService pageLogger;

        /// <summary>
        /// Fixed at construction; decides whether State changes drive the progress service.
        /// </summary>
        private bool bindStateToProgress;
        private string title;
        private PageState state;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageBase"/> class.
        /// </summary>
        /// <param name="bindStateToProgress">Should page state bind to progress?</param>
        protected PageBase(bool bindStateToProgress = true)
        {
            this.bindStateToProgress = bindStateToProgress;
            // Services are resolved at construction, so the container must be configured before
            // any page model is created.
            this.ProgressService = ApplicationService.Container.Resolve<IProgressService>();
            // The logger is resolved for the concrete page type, not for PageBase.
            pageLogger = ApplicationService.Container.Resolve<ILoggingService, System.Type>(GetType());
        }

        /// <summary>
        /// Gets or sets the progress service.
        /// </summary>
        public IProgressService ProgressService { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                this.SetProperty(ref this.title, value, "Title");
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public PageState State
        {
            get
            {
                return state;
            }

            set
            {
                // Progress bookkeeping runs before the store because it compares the current State
                // with the incoming one. With binding off, no progress events are raised.
                if (bindStateToProgress)
                {
                    BindStateToProgress(State, value);
                }

                this.SetProperty(ref this.state, value, "State");
            }
        }

        /// <summary>
        /// Pages the reload.
        /// </summary>
        public virtual void PageReload()
        {
        }

        /// <summary>
        /// Binds the state to progress.
        /// </summary>
        /// <param name="prevState">The previous state.</param>
        /// <param name="newState">The new state.</param>
        private void BindStateToProgress(PageState prevState, PageState newState)
        {
            // Only transitions into or out of Loading touch the service. Each AddEvent is matched
            // by one RemoveEvent, and setting Loading twice adds once.
            if (prevState == PageState.Loading && newState != PageState.Loading)
            {
                this.ProgressService.RemoveEvent();
            }
            else if (prevState != PageState.Loading && newState == PageState.Loading)
            {
                this.ProgressService.AddEvent();
            }
        }

        #region IPageViewModel

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        public void OnInitialize()
        {
        }

        /// <summary>
        /// Called when [return].
        /// </summary>
        public virtual void OnReturn()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnSuspend()
        {
        }

        public virtual void OnConnected()
        {
        }

        public virtual void OnDisconnected()
        {
        }

        /// <summary>
        /// Get the instrumentation view name, which is useful for the impression event
        /// </summary>
        /// <returns> instrumentation view name</returns>
        public string GetImpressionContext()
        {
            return null;
        }

        public string GetImpressionType()
        {
            return null;
        }
        #endregion
    }
}

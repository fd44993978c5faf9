namespace ValmeTec.Phone.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;
    using Platform.DataServices;
    /// <summary>
    /// Panel for dispaly list of slide images
    /// </summary>
    public sealed class SlideshowPanel: PanelBase
    {
        #region local state variables
        /// <summary>
        /// SlideShow Provider
        /// </summary>
        private ISlideshowProvider slideshowProvider;

        /// <summary>
        /// ContentId
        /// </summary>
        private string contentId;

        /// <summary>
        /// Source Id
        /// </summary>
        private string sourceId;

        /// <summary>
        /// Market
        /// </summary>
        private string market;

        /// <summary>
        /// Item Slides
        /// </summary>
        private List<Slide> slides;

        /// <summary>
        /// start index
        /// </summary>
        private int startIndex;

        /// <summary>
        /// Navigation is injected rather than resolved from the container, unlike SourceViewModel.
        /// </summary>
        private INavigationService NavigationService;
        #endregion local state variables

        #region public properties and commands
        /// <summary>
        /// Gets item Slides
        /// </summary>
        public List<Slide> Slides
        {
            get
            {
                return this.slides;
            }

            set
            {
                this.SetProperty(ref this.slides, value);
            }
        }

        /// <summary>
        /// Gets start index. 
        /// </summary>
        public int StartIndex
        {
            get
            {
                return this.startIndex;
            }

            set
            {
                this.SetProperty(ref this.startIndex, value);
            }
        }

        /// <summary>
        /// Gets view article command
        /// </summary>
        public RelayCommand<string> ViewArticleCommand { get; private set; }

        /// <summary>
        /// Gets state change command
        /// </summary>
        public RelayCommand<string> StateChangeCommand { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the SlideshowPanel class. 
        /// </summary>
        /// <param name="slideshowProvider">SlideShowProvider</param>
        /// <param name="contentId">ContentId</param>
        public SlideshowPanel(ISlideshowProvider slideshowProvider, string contentId, string sourceId, string market, INavigationService navigation)
            : this(slideshowProvider, contentId, sourceId, market, navigation, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SlideshowPanel class. 
        /// </summary>
        /// <param name="slideshowProvider">SlideShowProvider</param>
        /// <param name="contentId">ContentId</param>
        public SlideshowPanel(ISlideshowProvider slideshowProvider, string contentId, string sourceId, string market, INavigationService navigation, int startIdx)
            : base(bindStateToProgress: true)
        {
            this.slideshowProvider = slideshowProvider;
            this.contentId = contentId;
            this.sourceId = sourceId;
            this.market = market;
            this.NavigationService = navigation;
            this.ViewArticleCommand = new RelayCommand<string>(articleSource => this.ViewArticleButtonClicked(articleSource));
            this.StateChangeCommand = new RelayCommand<string>(newState => this.PanelStateChanged(newState));
            // Set before loading so the view opens at the requested slide once Slides arrives.
            StartIndex = startIdx;
            // Loading starts in the constructor, so every field LoadAsync and the commands use
            // must be assigned above.
            this.PanelLoad();
        }

        /// <summary>
        /// Controls panel load. Subclass overrides this method to customize load behavior.
        /// </summary>
        /// 
        public override void PanelLoad()
        {
            // The wrapper drives the network panel states around the load.
            this.NetworkPanelLoadWrapper(() => this.LoadAsync());
        }

        /// <summary>
        /// Controls panel refresh behavior.
        /// Subclass overrides this method to customize refresh behavior.
        /// </summary>
        public override void PanelRefresh()
        {
            // Refresh bypasses the cache so the slides are fetched again from the network.
            this.NetworkPanelRefreshWrapper(() => this.LoadAsync(NetworkOptions.BypassCache));
        }

        /// <summary>
        /// Load items async
        /// </summary>
        /// <param name="networkOptions">Network Options</param>
        /// <returns>Thread of Async method</returns>
        private async Task LoadAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            SlideshowInfo slideshowInfo = await this.slideshowProvider.GetSlidesAsync(this.contentId, networkOptions);
            // Assigned through the property so the view is notified before images are prefetched.
            this.Slides = slideshowInfo.Slides;

            // Prefetch is awaited, so the load only completes after all image requests have been
            // issued.
            await this.PrefetchImages();
        }

        /// <summary>
        /// This method prefetches images in view model.
        /// </summary>
        /// <returns>Task</returns>
        private async Task PrefetchImages()
        {
            // Prefetching runs on a background task to keep the UI thread free while requests are
            // queued.
            await Task.Factory.StartNew(() =>
            {
                
                // A new image service over the named cache is created for each prefetch.
                Platform.ImageService imgSvc = new Platform.ImageService("PlatformImageCache");

                // Slides is read at run time; a refresh that replaces it meanwhile changes which
                // list is enumerated.
                foreach (Slide slide in this.Slides)
                {
                    // Both full image and thumbnail are fetched so the viewer and the strip of
                    // thumbnails show without delay.
                    imgSvc.PrefetchImage(slide.ImageSource);
                    imgSvc.PrefetchImage(slide.ImageThumbnailSource);
                }
            });
        }

        /// <summary>
        /// Handles the event generated by ViewArticleI buttons to navigate to article page.
        /// </summary>
        /// <param name="articleContentId">Content Id of the item article</param>
        private void ViewArticleButtonClicked(string articleContentId)
        {
             // Plain article page by default; the second format argument is left null.
             string url = string.Format(UrlUtils.GetAppPageUrl(PageType.Article), articleContentId, null);
             // The themed article page is used only when both source and market are known, since
             // its url needs both.
             if (!string.IsNullOrEmpty(this.sourceId) && !string.IsNullOrEmpty(this.market))
             {
                 url = String.Format(
                     UrlUtils.GetAppPageUrl(PageType.ThemedArticle),
                     articleContentId,
                     null,
                     this.sourceId,
                     this.market);
             }
             this.NavigationService.Navigate(url, "Navigation");
        }
        /// <summary>
        /// This method receives the state change event and updates the panel state.
        /// </summary>
        /// <param name="newState">Name of the new state</param>
        private void PanelStateChanged(string newState)
        {
            // A null state is treated as an error; unknown names leave the state unchanged.
            if (newState != null)
            {
                switch (newState)
                {
                    case "Loading":
                        this.State = PanelState.Loading;
                        break;
                    case "Ready":
                        this.State = PanelState.Ready;
                        break;
                    case "Error":
                        this.State = PanelState.Error;
                        break;
                }
            }
            else
            {
                this.State = PanelState.Error;
            }
        }
    }
}

/*
 * Builds the view model for a single hero news panel. The two container extensions resolve a
 * HeroPanel from either a ready HeroModel or a provider of one. The constructor stores its
 * services and starts loading at once. Load and refresh both run LoadAsync through the base class
 * wrappers, and refresh asks the provider to bypass its cache. LoadAsync maps the fetched model
 * onto bindable properties, each set through SetProperty. It then builds a Navigate command for
 * the story's article page and starts a prefetch of that article.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Practices.Mobile.ContainerModel;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Factory methods for view model. Useful for creating views via dependency-injection. 
    /// </summary>
    public static class HeroPanelFactory
    {
        /// <summary>
        /// Creates view model for <see cref="HeroModel"></see> model.
        /// </summary>
        public static HeroPanel CreateHeroPanel(this Container container, HeroModel model)
        {
            // The model is handed to the container as the resolve argument; how it reaches the
            // panel depends on the container's registration for HeroPanel.
            return container.Resolve<HeroPanel, HeroModel>(model);
        }

        /// <summary>
        /// Creates view model for <see cref="IModelProvider{HeroModel}"></see> model provider.
        ///  </summary>
        public static HeroPanel CreateHeroPanel(this Container container, IModelProvider<HeroModel> provider)
        {
            return container.Resolve<HeroPanel, IModelProvider<HeroModel>>(provider);
        }
    }

    /// <summary>
    /// View model for a full panel with news story.
    /// </summary>
    public sealed class HeroPanel : PanelBase, IHero
    {
        readonly IModelProvider<HeroModel> provider;

        readonly INavigationService navigation;

        readonly IArticleProvider articleProvider;

        /// <summary>
        /// Starts as true, so a new panel reports IsBleeding as true; LoadAsync never assigns it.
        /// </summary>
        bool isBleeding = true;
        string image;
        int? focalPointX;
        int? focalPointY;
        string anchorPoint;
        int imageHeight;
        int imageWidth;
        HeroType type;
        string headline;
        DateTime? updatedTimeUtc;
        string source;
        RelayCommand navigate;

        public bool IsBleeding
        {
            get
            {
                return isBleeding;
            }
            set
            {
                SetProperty<bool>(ref isBleeding, value, "IsBleeding");
            }
        }

        public string Image
        {
            get
            {
                return image;
            }
            set
            {
                SetProperty<string>(ref image, value, "Image");
            }
        }

        public int? FocalPointX
        {
            get
            {
                return focalPointX;
            }
            set
            {
                SetProperty<int?>(ref focalPointX, value, "FocalPointX");
            }
        }

        public int? FocalPointY
        {
            get
            {
                return focalPointY;
            }
            set
            {
                SetProperty<int?>(ref focalPointY, value, "FocalPointY");
            }
        }

        public string AnchorPoint
        {
            get
            {
                return anchorPoint;
            }
            set
            {
                SetProperty<string>(ref anchorPoint, value, "AnchorPoint");
            }
        }

        public int ImageHeight
        {
            get
            {
                return imageHeight;
            }
            set
            {
                SetProperty<int>(ref imageHeight, value, "ImageHeight");
            }
        }

        public int ImageWidth
        {
            get
            {
                return imageWidth;
            }
            set
            {
                SetProperty<int>(ref imageWidth, value, "ImageWidth");
            }
        }

        public HeroType Type
        {
            get
            {
                return type;
            }
            set
            {
                SetProperty<HeroType>(ref type, value, "Type");
            }
        }

        public string Headline
        {
            get
            {
                return headline;
            }
            set
            {
                SetProperty<string>(ref headline, value, "Headline");
            }
        }

        public DateTime? UpdatedTimeUtc
        {
            get
            {
                return updatedTimeUtc;
            }
            set
            {
                SetProperty<DateTime?>(ref updatedTimeUtc, value, "UpdatedTimeUtc");
            }
        }

        public string Source
        {
            get
            {
                return source;
            }
            set
            {
                SetProperty<string>(ref source, value, "Source");
            }
        }

        public RelayCommand Navigate
        {
            get
            {
                return navigate;
            }
            set
            {
                SetProperty<RelayCommand>(ref navigate, value, "Navigate");
            }
        } 

        /// <summary>
        /// The fields are assigned before PanelLoad runs, because LoadAsync reads provider,
        /// navigation and articleProvider as soon as loading starts.
        /// </summary>
        internal HeroPanel(IModelProvider<HeroModel> provider, INavigationService navigation, IArticleProvider articleProvider)
            : base(bindStateToProgress: true)
        {
            this.provider = provider;
            this.navigation = navigation;
            this.articleProvider = articleProvider;

            // Loading begins during construction, so a panel resolved from the container starts
            // fetching without any further call.
            PanelLoad();
        }

        public override void PanelLoad()
        {
            NetworkPanelLoadWrapper(() => LoadAsync());
        }

        public override void PanelRefresh()
        {
            // Same load path as PanelLoad, but with BypassCache instead of None.
            NetworkPanelRefreshWrapper(() => LoadAsync(NetworkOptions.BypassCache));
        }

        /// <summary>
        /// When the provider returns null, only a warning is logged and every property keeps its
        /// previous value, including an older Navigate command.
        /// </summary>
        public async Task LoadAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            HeroModel data = await provider.GetModel(networkOptions);
            
            if (data != null)
            {
                // The type string is matched exactly: "hero_breaking_news_large_headline" maps to
                // BreakingNews just like "hero_breaking_news", and any other value, including
                // null, falls to General.
                switch (data.Type)
                {
                     case "hero_breaking_news":
                     case "hero_breaking_news_large_headline":
                         Type = HeroType.BreakingNews;
                        break;
                    case "hero_developing_story":
                        Type = HeroType.DevelopingStory;
                        break;
                    default:
                        Type = HeroType.General;
                        break;
                }
                Headline = data.Headline;
                UpdatedTimeUtc = data.UpdatedTimeUtc;
                Source = data.Source;
                FocalPointX = data.ImageHighResFocalPointX;
                FocalPointY = data.ImageHighResFocalPointY;
                // The anchor is stored as its string form rather than as the model's own type.
                AnchorPoint = data.Anchor.ToString();
                ImageHeight = data.Height;
                ImageWidth = data.Width;
                Image = data.ImageHighRes;
                string categoryName = Platform.Configuration.ConfigurationManager.Custom.GetString("ArticleCategorySetting");
                // The page URL template takes ContentId as its first placeholder and the
                // configured category name as its second; an empty or null ContentId yields a null
                // uri.
                string uri = string.IsNullOrEmpty(data.ContentId) ? null : string.Format(UrlUtils.GetAppPageUrl(PageType.Article), data.ContentId, categoryName);
                // The lambda captures this load's uri and ignores its parameter, so executing the
                // command with a null uri does nothing, and each reload replaces the command with
                // one bound to the new article.
                Navigate = new RelayCommand(p =>
                {
                    if (!string.IsNullOrEmpty(uri))
                    {
                        navigation.Navigate(uri, "HeroPanel");
                    }
                });
                // The returned task is not awaited, so LoadAsync finishes without waiting for the
                // prefetch; ContentId is passed as is, even when empty.
                PrefetchArticle(data.ContentId);
            }
            else
            {
                panelLogger.LogWarning("Data for Hero panel from service is null");
            }
        }

        /// <summary>
        /// Does nothing when no article provider was supplied; the provider's call is made without
        /// awaiting its result.
        /// </summary>
        async Task PrefetchArticle(string contentId)
        {
            if (articleProvider != null)
            {
                articleProvider.PrefetchArticle(contentId, NetworkOptions.None);
            }
        }
    }
}

/*
 * Turns one EntityModel into the bindable item a news list shows: headline, image, type, update
 * time, source, raw data and a navigation command. All of this is done once in the constructor,
 * and the property setters store values through SetProperty. The navigate command depends on the
 * entity's type and on whether it points inside the app by content id or to an external URL. It
 * stays null when neither case applies.
 */
using System;
using ValmeTec.Phone.Common.Models;
using System.Windows.Input;
using ValmeTec.Phone.Controls;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.ViewModels
{    
    /// <summary>
    /// View model for EntityModel. Provides the data that an item hosts and the associated navigation function.
    /// </summary>
    public sealed class EntityViewModel : ViewModelBase, INewsItem
    {
        private NewsItemType type;
        private string image;
        private string headline;
        private DateTime? updatedTimeUtc;
        private string source;

        /// <summary>
        /// Holds entity.Data unchanged, for example the Ad object an ad panel puts into its model.
        /// </summary>
        private object data;        

        /// <summary>
        /// Gets or sets the item type
        /// </summary>        
        public NewsItemType Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.SetProperty(ref this.type, value, "Type");
            }
        }

        /// <summary>
        /// Gets or sets Image
        /// </summary>
        public string Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.SetProperty(ref this.image, value, "Image");
            }
        }

        /// <summary>
        /// Gets or sets Headline
        /// </summary>
        public string Headline
        {
            get
            {
                return this.headline;
            }
            set
            {
                this.SetProperty(ref this.headline, value, "Headline");
            }
        }

        /// <summary>
        /// Gets or sets Updated Time UTC
        /// </summary>
        public DateTime? UpdatedTimeUtc
        {
            get
            {
                return this.updatedTimeUtc;
            }
            set
            {
                this.SetProperty(ref this.updatedTimeUtc, value, "UpdatedTimeUtc");
            }
        }

        /// <summary>
        /// Gets or sets Source
        /// </summary>
        public string Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.SetProperty(ref this.source, value, "Source");
            }
        }

        /// <summary>
        /// Gets or sets Data
        /// </summary>
        public object Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.SetProperty(ref this.data, value, "Data");
            }
        }

        /// <summary>
        /// Gets the item navigation action
        /// </summary>
        public ICommand Navigate
        {
            get;
            private set;
        }

        public EntityViewModel(EntityModel entity, INavigationService navigation, ILauncherService launcher)
        {
            this.Headline = entity.Headline;
            // The high-res image wins when both exist. Image must be set before the switch below,
            // because the default case reads it.
            this.Image = entity.ImageHighRes ?? entity.ImageLowRes;

            switch (entity.Type)
            {
                case EntityType.Slideshow:
                    this.Type = NewsItemType.Slideshow;
                    break;
                case EntityType.Video:
                    this.Type = NewsItemType.Video;
                    break;
                case EntityType.Ad:
                    this.Type = NewsItemType.Ad;
                    break;
                // Any other entity type is typed by its image. With neither image set it becomes
                // Story, otherwise Photo, so an Article with only ImageLowRes shows as Photo.
                default:
                    this.Type = this.Image == null ? NewsItemType.Story : NewsItemType.Photo;
                    break;
            }

            this.UpdatedTimeUtc = entity.UpdatedTimeUtc;
            this.Source = entity.Source;
            this.Data = entity.Data;

            // Internal content needs a ContentId. An entity that is neither internal with an id
            // nor external with a URL gets no Navigate command, and neither does an internal Ad or
            // any type not listed below.
            if (!entity.IsExternalUrl && (entity.ContentId != null))
            {
                switch (entity.Type)
                {
                    case EntityType.Article:
                        {
                            string pageUrl = UrlUtils.GetAppPageUrl(PageType.ThemedArticle);
                            // The page URL is a format string filled in this order: content id,
                            // category, source, region. Null values become empty strings, and
                            // InvariantCulture keeps the formatting independent of the device
                            // culture. The URL is built once here and captured by the command.
                            pageUrl = string.Format(System.Globalization.CultureInfo.InvariantCulture, pageUrl, entity.ContentId, entity.CategoryId ?? string.Empty, entity.SourceId ?? string.Empty, entity.Region ?? string.Empty);

                            this.Navigate = new RelayCommand(p => navigation.Navigate(pageUrl, "HeadlinesPanel"));
                            break;
                        }

                    case EntityType.Slideshow:
                        {
                            string pageUrl = UrlUtils.GetAppPageUrl(PageType.ThemedSlideshow);
                            // The slideshow page takes no category, so only the content id, source
                            // and region are filled in.
                            pageUrl = string.Format(System.Globalization.CultureInfo.InvariantCulture, pageUrl, entity.ContentId, entity.SourceId ?? string.Empty, entity.Region ?? string.Empty);

                            this.Navigate = new RelayCommand(p => navigation.Navigate(pageUrl, "HeadlinesPanel"));
                            break;
                        }

                    case EntityType.Video:
                        // The lambda captures the entity itself, so ContentId and Context are read
                        // when the command runs rather than now.
                        this.Navigate = new RelayCommand(p => launcher.LaunchVideo(entity.ContentId, entity.Context));
                        break;

                    default:
                        break;
                }
            }
            else if (entity.IsExternalUrl && entity.ExternalUrl != null)
            {
                // Reached only for an external entity with a URL. An external entity whose
                // ExternalUrl is null falls through both branches and keeps a null Navigate.
                this.Navigate = new RelayCommand(p => launcher.LaunchWebBrowser(entity.ExternalUrl));
            }
        }
    }
}

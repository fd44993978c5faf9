/*
 * Builds a partner page's title, panel list and theme from the partner item that the given
 * IPartnerProvider resolves. The constructor starts fetching that item at once and keeps the task.
 * GetMetadataAsync and GetPartnerThemeAsync both await that same task, so the item is looked up
 * once and shared. When no item is found, each method returns an empty result and makes no further
 * request. Panels come from a PartnerPanelsProvider request for the item's feed, and the leading
 * splitIndex panels are dropped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class PartnerPageMetadataProvider : IPartnerPageMetadataProvider, ICompositePageMetadataProvider, IPartnerThemeProvider
    {
        private IPartnerProvider partnerProvider;

        private string region;

        public string Market
        {
            get
            {
                return region;
            }
        }

        public string SourceId
        {
            get 
            {
                if (partnerProvider != null)
                {
                    return partnerProvider.SourceId;
                }
                return null; 
            }
        }
        
        /// <summary>
        /// Shows sections and drops no leading panels.
        /// </summary>
        public PartnerPageMetadataProvider(IPartnerProvider partnerProvider, string region)
            : this(partnerProvider, true, 0, region)
        {
        }

        private SourceModel source;

        private Task initializeSource;

        private int splitIndex = 0;

        private bool showSections = true;

        public PartnerPageMetadataProvider(IPartnerProvider partnerProvider, bool showSections, int splitIndex, string region)
        {
            this.partnerProvider = partnerProvider;
            this.showSections = showSections;
            this.splitIndex = splitIndex;
            this.region = region;

            // Started without awaiting, so any exception from GetPartnerItem surfaces only when a
            // public method awaits this task.
            this.initializeSource = InitializeSourceAsync();
        }

        private async Task InitializeSourceAsync()
        {
            this.source = await partnerProvider.GetPartnerItem();
        }

        public async Task<CompositePageMetadata> GetMetadataAsync()
        {
            await initializeSource;

            // Holds when GetPartnerItem found no item with a matching id.
            if (source == null)
            {
                return new CompositePageMetadata { Title = string.Empty, Panels = new List<IPanelViewModel>() };
            }

            PartnerPanelsProvider partnerPanelsProvider = new PartnerPanelsProvider(source.FeedName, source.Id, showSections, region);
            var data = await partnerPanelsProvider.GetNetworkResponse(NetworkOptions.None);
            // If DataObject is not a panel list, panelList is null and the returned metadata
            // carries null Panels.
            List<IPanelViewModel> panelList = data.DataObject as List<IPanelViewModel>;
            if (panelList != null)
            {
                // Drops the first splitIndex panels, or every panel when fewer than splitIndex were
                // returned.
                panelList.RemoveRange(0, splitIndex < panelList.Count ? splitIndex : panelList.Count);
            }
            CompositePageMetadata metadata = new CompositePageMetadata { Title = source.Name, Panels = panelList };
            return metadata;
        }
        
        public async Task<PartnerTheme> GetPartnerThemeAsync()
        {
            await initializeSource;

            if (source == null)
            {
                return new PartnerTheme(new Dictionary<string, string>(), string.Empty);
            }

            // The theme is built only from the item's CSS url and banner.
            PartnerThemeProvider partnerThemeProvider = new PartnerThemeProvider(new PartnerThemeInfo(source.CssUrl, source.Banner));
            var data = await partnerThemeProvider.GetPartnerThemeAsync();

            return data;
        }
    }
}

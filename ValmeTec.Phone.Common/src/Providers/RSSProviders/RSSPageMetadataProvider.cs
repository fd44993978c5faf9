/*
 * Builds a composite page with one entity list panel per configured RSS feed, pairing each feed
 * address with a display name taken from two parallel comma-separated lists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.ViewModels;
using Platform.Logging;
using Platform;

namespace ValmeTec.Phone.Common.Providers.RSSProviders
{
    public sealed class RSSPageMetadataProvider : ICompositePageMetadataProvider
    {
        private string title;
        private List<string> rssFeeds;
        private List<string> rssNames;

        public RSSPageMetadataProvider(string title, string rssFeeds, string rssNames)
        {
            // Split without trimming, so "a, b" yields "a" and " b"; rssNames needs at least as
            // many entries as rssFeeds, or the indexing in GetMetadataAsync throws.
            this.rssFeeds = new List<string>(rssFeeds.Split(','));
            this.rssNames = new List<string>(rssNames.Split(','));
            this.title = title;
        }

        public async Task<CompositePageMetadata> GetMetadataAsync()
        {
            List<IPanelViewModel> panels = new List<IPanelViewModel>();
            for (int i = 0; i < this.rssFeeds.Count; i++)
            {
                // Each feed's items provider is resolved from the container under the name
                // RSSSource with the feed address as its argument.
                panels.Add(EntityListPanelFactory.CreateEntityListPanel(
                    ApplicationService.Container,
                    ApplicationService.Container.ResolveNamed<IItemsProvider<Models.EntityModel>, string>("RSSSource", this.rssFeeds[i]),
                    this.rssNames[i]));
            }

            CompositePageMetadata metadata = new CompositePageMetadata()
            {
                Title = this.title,
                Panels = panels,
            };

            return metadata;
        }
    }
}

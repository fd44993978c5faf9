/*
 * Builds composite page metadata from a panel source: the constructor stores an items provider of
 * entity list panels and an optional title, and GetMetadataAsync copies the title and awaits the
 * provider's panels into a new metadata object.
 */
using System;
using System.Collections.Generic;
using ValmeTec.Phone.Common.ViewModels;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using Platform;

namespace ValmeTec.Phone.Common.Providers
{
    public class EntityPanelsToCompositePageProvider : ICompositePageMetadataProvider
    {
        protected IItemsProvider<EntityListPanel> panelsProvider;
        public EntityPanelsToCompositePageProvider(IItemsProvider<EntityListPanel> panelsProvider)
        {
            this.panelsProvider = panelsProvider;
        }

        public EntityPanelsToCompositePageProvider(IItemsProvider<EntityListPanel> panelsProvider, string title)
            : this(panelsProvider)
        {
            this.title = title;
        }
        /// <summary>
        /// Stays null when the one-argument constructor is used, so the metadata then carries a
        /// null title.
        /// </summary>
        private string title;

        public async Task<CompositePageMetadata> GetMetadataAsync()
        {
            CompositePageMetadata metadata = new CompositePageMetadata();
            metadata.Title = this.title;

            IEnumerable<EntityListPanel> panels = await panelsProvider.GetItems();
            metadata.Panels = panels;

            return metadata;
        }
    }
}

/*
 * Finds one partner source model by the configured source id among the items returned by the given
 * items provider. The list is fetched again on each call to GetPartnerItem.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class PartnerProvider:IPartnerProvider
    {
        private IItemsProvider<SourceModel> itemsProvider;
        
        public string SourceId
        {
            get
            {
                return sourceId;
            }
        }
        
        private string sourceId;

        public PartnerProvider(IItemsProvider<SourceModel> itemsProvider, string sourceId)
        {
            this.itemsProvider = itemsProvider;
            this.sourceId = sourceId;
        }

        /// <summary>
        /// Gets the partner item whose id matches the source id.
        /// </summary>
        /// <returns>The matching partner item, or null if none matches.</returns>
        public async Task<SourceModel> GetPartnerItem()
        {
            IEnumerable<SourceModel> sourceModels = await itemsProvider.GetItems(NetworkOptions.None);

            foreach (SourceModel item in sourceModels)
            {
                // The first item whose Id equals the source id, in the provider's order, is
                // returned.
                if (item.Id.Equals(sourceId))
                {
                    return item;
                }
            }

            // Also reached when the provider returns no items.
            return null;
        }
    }
}

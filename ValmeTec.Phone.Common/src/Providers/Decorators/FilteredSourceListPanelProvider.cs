/*
 * Wraps a source provider and keeps only the sources whose Categories contain the required
 * category, passing the network options through. A null category turns filtering off and returns
 * the inner result unchanged; otherwise the matches are copied into a new list in their original
 * order.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    public sealed class FilteredSourceListPanelProvider : IItemsProvider<SourceModel>
    {
        private IItemsProvider<SourceModel> provider;
        private string requiredCategory;

        public FilteredSourceListPanelProvider(IItemsProvider<SourceModel> provider, string requiredCategory)
        {
            this.provider = provider;
            this.requiredCategory = requiredCategory;
        }

        public async Task<IEnumerable<SourceModel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            IEnumerable<SourceModel> panels = await this.provider.GetItems(networkOptions);

            if (this.requiredCategory == null)
            {
                return panels;
            }

            var tempList = new List<SourceModel>();

            foreach (var item in panels)
            {
                // A source with null Categories can never match, so it is dropped whenever a
                // category is required.
                if (item.Categories != null && item.Categories.Contains(this.requiredCategory))
                {
                    tempList.Add(item);
                }
            }

            return tempList;
        }
    }
}

/*
 * Wraps another panel provider and returns its panels unchanged, except that IsAdEnabled is set to
 * true on each one before they reach the caller.
 */
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    public class AdEntityListProvider : IItemsProvider<EntityListPanel>
    {
        private IItemsProvider<EntityListPanel> provider;

        public AdEntityListProvider(IItemsProvider<EntityListPanel> panelsProvider)
        {
            this.provider = panelsProvider;
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions)
        {
            var result = await provider.GetItems(networkOptions);

            // The same sequence that was modified is returned, so callers receive panels that
            // already have ads enabled.
            foreach (var panel in result)
            {
                panel.IsAdEnabled = true;
            }

            return result;
        }
    }
}

/*
 * Wraps another panel provider and removes every panel whose Id appears in a drop list, passing
 * the network options through unchanged. A null drop list turns filtering off, and the inner
 * result is returned as is.
 */
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    public class FilteredEntityListPanelsProvider : IItemsProvider<EntityListPanel>
    {
        private IItemsProvider<EntityListPanel> provider;
        private HashSet<string> dropList;

        public FilteredEntityListPanelsProvider(IItemsProvider<EntityListPanel> provider, IEnumerable<string> dropList)
        {
            this.provider = provider;
            // Copying into a HashSet collapses duplicate Ids and makes each membership check a
            // hash lookup.
            this.dropList = dropList != null ? new HashSet<string>(dropList) : null;
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            IEnumerable<EntityListPanel> panels = await this.provider.GetItems(networkOptions);

            if (this.dropList == null)
            {
                return panels;
            }

            var tempList = new List<EntityListPanel>();

            foreach (var item in panels)
            {
                // A panel with a null Id is always kept, even if the drop list contains null.
                if (item.Id == null || !this.dropList.Contains(item.Id))
                {
                    tempList.Add(item);
                }
            }

            return tempList;
        }
    }
}

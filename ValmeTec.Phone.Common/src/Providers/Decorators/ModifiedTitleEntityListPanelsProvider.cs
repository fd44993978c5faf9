/*
 * Wraps a panel provider, replaces the title of each panel whose Id has an entry in the override
 * map, and then drops every panel whose resulting title is null or empty. The overrides are
 * applied to the panel objects that the inner provider returned.
 */
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common.Providers.Decorators
{
    public class ModifiedTitleEntityListPanelsProvider : IItemsProvider<EntityListPanel>
    {
        private IItemsProvider<EntityListPanel> provider;
        private Dictionary<string, string> titleOverrideMap;

        public ModifiedTitleEntityListPanelsProvider(IItemsProvider<EntityListPanel> provider, Dictionary<string, string> titleOverrideMap)
        {
            this.provider = provider;
            // A null map becomes an empty one, so the lookup below needs no null check and no
            // titles change.
            this.titleOverrideMap = titleOverrideMap ?? new Dictionary<string, string>();
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            IEnumerable<EntityListPanel> panels = await this.provider.GetItems(networkOptions);
            List<EntityListPanel> result = new List<EntityListPanel>();
            foreach (var item in panels)
            {
                // A panel with a null Id cannot be looked up, so its title is left as it is.
                if (item.Id != null && this.titleOverrideMap.ContainsKey(item.Id))
                {
                    item.ResetTitle(this.titleOverrideMap[item.Id]);
                }
                // This check runs after the override, so the final title decides whether the panel
                // is kept, whether or not it was overridden.
                if (!string.IsNullOrEmpty(item.Title))
                {
                    result.Add(item);
                }
                
            }
            return result;
        }
    }
}

/*
 * Produces panels from generated data without any network access: a fixed number of panels, each
 * backed by a mock items provider with a set number of entities. The defaults are five panels of
 * three entities each, and the network options are ignored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public class MockEntityListPanelsProvider : IItemsProvider<EntityListPanel>
    {
        private int count = 5;
        private int entityCount = 3;

        public MockEntityListPanelsProvider()
        {
        }

        public MockEntityListPanelsProvider(int count)
        {
            this.count = count;
        }

        public MockEntityListPanelsProvider(int count, int entityCount) : this(count)
        {
            this.entityCount = entityCount;
        }

        public async Task<IEnumerable<EntityListPanel>> GetItems(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var panels = new List<EntityListPanel>();
            // Panels are titled "Category0", "Category1" and so on, one for each index below
            // count, so a count of zero or less yields an empty list.
            for (var i = 0; i < this.count; ++i)
            {
                panels.Add(EntityListPanelFactory.CreateEntityListPanel(
                        ApplicationService.Container,
                        new MockItemsProvider<Models.EntityModel>(entityCount),
                        "Category" + i));
            }

            return panels;
        }
    }
}

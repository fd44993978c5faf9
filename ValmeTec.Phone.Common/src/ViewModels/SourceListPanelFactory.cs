/*
 * Builds a SourceListPanel through the dependency container, passing the given items provider and
 * title on to it.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using Microsoft.Practices.Mobile.ContainerModel;

namespace ValmeTec.Phone.Common.ViewModels
{
    public static class SourceListPanelFactory
    {
        public static SourceListPanel CreateSourceListPanel(
            this Container container,
            IItemsProvider<SourceModel> provider,
            string title)
        {
            // Resolves the SourceListPanel registration that takes a provider and a string title,
            // in that argument order.
            return container.Resolve<SourceListPanel, IItemsProvider<SourceModel>, string>(provider, title);
        }
    }
}

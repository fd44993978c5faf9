/*
 * Container extension that resolves a SectionsListPanel for a SectionModel provider and a title.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    using Microsoft.Practices.Mobile.ContainerModel;

    public static class SectionsListPanelFactory
    {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is only reached from code where container has been instantiated")]
        public static SectionsListPanel CreateSectionsListPanel(this Container container, IItemsProvider<SectionModel> provider, string title)
        {
            // Resolution goes through ApplicationService.Container; the container argument serves
            // only as the extension target.
            return ApplicationService.Container.Resolve<SectionsListPanel, IItemsProvider<SectionModel>, string>(provider, title);
        }
    }
}

using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Utils;
using Microsoft.Practices.Mobile.ContainerModel;
using System.Windows;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides a factory class to create grouped source list panels
    /// </summary>
    public static class GroupedSourceListPanelFactory
    {
        /// <summary>
        /// Creates a grouped source list panel for the specified provider
        /// </summary>
        /// <param name="Container">Reference to container</param>
        /// <param name="groupedProvider">Grouped Sources provider</param>
        /// <param name="title">Panel title</param>
        /// <returns>Grouped Source list panels</returns>
        public static GroupedSourceListPanels CreateGroupedSourceListPanel(this Container Container, GroupedSourcesListProvider groupedProvider, string title)
        {
            // Needs a container registration that takes a GroupedSourcesListProvider and a string;
            // the provider and title are passed through unchanged.
            return Container.Resolve<GroupedSourceListPanels, GroupedSourcesListProvider, string>(groupedProvider, title);
        }        
    }            
}

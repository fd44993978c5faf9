using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using ValmeTec.Phone.Common.Providers;

using Microsoft.Practices.Mobile.ContainerModel;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides a factory class to create entity list panels
    /// </summary>
    public static class EntityListPanelFactory
    {               
        /// <summary>
        /// Creates an entity list panel for the specified category
        /// </summary>
        /// <param name="container">Reference to container</param>
        /// <param name="category">Category</param>
        /// <param name="title">Panel title</param>
        /// <returns>Entity list panel</returns>
        public static EntityListPanel CreateEntityListPanel(this Container container, string category, string title)
        {
            // Resolves the items provider registered for the category, then builds the panel from
            // that provider and the title.
            return container.Resolve<EntityListPanel, IItemsProvider<EntityModel>, string>(container.Resolve<IItemsProvider<EntityModel>, string>(category), title);
        }

        /// <summary>
        /// Creates an entity list panel for the specified provider
        /// </summary>
        /// <param name="container">Reference to container</param>
        /// <param name="provider">Items provider</param>
        /// <param name="title">Panel title</param>
        /// <returns>Entity list panel</returns>
        public static EntityListPanel CreateEntityListPanel(this Container container, IItemsProvider<EntityModel> provider, string title)
        {
            // The container must have a factory registered for this exact generic argument list;
            // each overload resolves a different registration.
            return container.Resolve<EntityListPanel, IItemsProvider<EntityModel>, string>(provider, title);
        }

        /// <summary>
        /// Creates an entity list panel for the specified provider
        /// </summary>
        /// <param name="container">Reference to container</param>
        /// <param name="provider">Items provider</param>
        /// <param name="title">Panel title</param>
        /// <param name="id">Id</param>
        /// <returns>Entity list panel</returns>
        public static EntityListPanel CreateEntityListPanel(this Container container, IItemsProvider<EntityModel> provider, string title, string id)
        {
            // Same as the provider and title overload, but passes the id as well, which uses a
            // separate registration with three arguments.
            return container.Resolve<EntityListPanel, IItemsProvider<EntityModel>, string, string>(provider, title, id);
        }

        /// <summary>
        /// Creates an entity list panel for the specified provider
        /// </summary>
        /// <param name="container">Reference to container</param>
        /// <param name="provider">Items provider</param>
        /// <param name="title">Panel title</param>
        /// <param name="id">Id</param>
        /// <param name="prefetch">Prefetch</param>
        /// <returns>Entity list panel</returns>
        public static EntityListPanel CreateEntityListPanel(this Container container, IItemsProvider<EntityModel> provider, string title, string id, bool prefetch)
        {
            // Four-argument registration that also passes the prefetch flag to the panel.
            return container.Resolve<EntityListPanel, IItemsProvider<EntityModel>, string, string, bool>(provider, title, id, prefetch);
        }
    }
}

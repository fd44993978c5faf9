using ValmeTec.Phone.Common.Models;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides a factory for constructing instances of <see cref="EntityViewModel" />.
    /// </summary>
    public static class EntityViewModelFactory
    {
        /// <summary>
        /// Creates a new <see cref="EntityViewModel" /> for the specified entity.
        /// </summary>
        /// <param name="container">Reference to container</param>
        /// <param name="entity">Entity model</param>
        /// <returns>View model for entity</returns>
        public static EntityViewModel CreateEntityViewModel(this Microsoft.Practices.Mobile.ContainerModel.Container container, EntityModel entity)
        {
            // Goes through the container so the view model's factory can supply navigation and
            // launcher services alongside the entity.
            return container.Resolve<EntityViewModel, EntityModel>(entity);
        }
    }
}

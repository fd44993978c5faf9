namespace ValmeTec.Phone.Common.ViewModels
{
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Providers;
    /// <summary>
    /// Panel listing news sections; each section model is wrapped in a view model built by the
    /// section factory from the application container.
    /// </summary>
    public sealed class SectionsListPanel : ItemsPanel<SectionViewModel, SectionModel>
    {
        /// <summary>
        /// Initializes a new instance of the SectionsListPanel class.
        /// </summary>
        /// <param name="provider">Sections items provider</param>
        /// <param name="title">Title of the panel</param>
        public SectionsListPanel(IItemsProvider<SectionModel> provider, string title)
            : base(provider)
        {
            this.Title = title;
        }

        /// <summary>
        /// Creates a section view model for a section model.
        /// </summary>
        /// <param name="item">The section model to be wrapped.</param>
        /// <returns>The created section view model.</returns>
        protected override SectionViewModel GetItemViewModel(SectionModel item)
        {
            // The container is passed so the factory can resolve the section view model's
            // dependencies.
            return SectionViewModelFactory.CreateSectionViewModel(ApplicationService.Container, item);
        }
    }
}

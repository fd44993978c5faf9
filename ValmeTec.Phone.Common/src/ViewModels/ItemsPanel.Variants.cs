/*
 * Narrows the two-parameter ItemsPanel: ItemsPanel<TModel> uses each item directly as its own view
 * model, and ItemsPanel fixes the item type to IIdentifierModel.
 */
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;

namespace ValmeTec.Phone.Common.ViewModels
{
    public class ItemsPanel<TModel> : ItemsPanel<TModel, TModel>
    {
        protected ItemsPanel() { }

        protected ItemsPanel(IItemsProvider<TModel> provider) : base(provider) { }

        protected override TModel GetItemViewModel(TModel item)
        {
            return item;
        }
    }

    public class ItemsPanel : ItemsPanel<IIdentifierModel>
    {
        protected ItemsPanel() { }

        protected ItemsPanel(IItemsProvider<IIdentifierModel> provider) : base(provider) { }
    }
}

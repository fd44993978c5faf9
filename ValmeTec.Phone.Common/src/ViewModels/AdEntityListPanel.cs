using System;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Controls;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Mobile.ContainerModel;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Entity list panel that, once loaded, inserts a single ad fetched for this panel's id into
    /// its item list.
    /// </summary>
    public class AdEntityListPanel : EntityListPanel
    {
        public AdEntityListPanel(IItemsProvider<EntityModel> provider, string title, string id = null)
            : base(provider, title, id, false)
        {
        }

        /// <summary>
        /// Gets a new item's view model using the specified model
        /// </summary>
        protected override EntityViewModel GetItemViewModel(EntityModel item)
        {
            return EntityViewModelFactory.CreateEntityViewModel(ApplicationService.Container, item);
        }        

        /// <summary>
        /// Loads the panel asynchronously
        /// </summary>
        public async override void PanelLoad()
        {
            // The base load runs first; the ad is inserted at its own position afterwards, and
            // a Position past the item count at that moment places the ad at the end.
            base.PanelLoad();

            IAdService adService = ApplicationService.Container.Resolve<IAdService>();
            Ad adItem = await adService.GetAdAsync(AdContext.L2, this.Id);

            // A null ad leaves the list exactly as the base load produced it.
            if (adItem != null)
            {
                EntityModel model = new EntityModel();
                model.Type = EntityType.Ad;
                model.Data = adItem;
                this.Items.Insert(Math.Min(adItem.Position, this.Items.Count), ApplicationService.Container.Resolve<EntityViewModel, EntityModel>(model));
            }
        }
    }
}

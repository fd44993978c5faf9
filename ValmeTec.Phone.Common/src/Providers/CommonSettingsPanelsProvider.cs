/*
 * Builds the settings page content offered to partners. Each panel method resolves its provider
 * from the shared application container on every call and wraps it in a new panel view model, and
 * GetMetadataAsync combines both panels into one composite page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.ViewModels;
using Microsoft.Practices.Mobile.ContainerModel;

namespace ValmeTec.Phone.Common.Providers
{
    /// <summary>
    /// Provides common panels for Settings page (for external partners): Permissions list, About page (licenses, links to privacy and terms pages).
    /// </summary>
    public class CommonSettingsPanelsProvider : ISettingsPanelsProvider, ICompositePageMetadataProvider
    {
        private Container container = ApplicationService.Container;

        public IPanelViewModel GetPermissionsPanel()
        {
            var permissionsProvider = container.Resolve<IPermissionsProvider>();
            return new PermissionsSettingsPanel(permissionsProvider);
        }

        public IPanelViewModel GetAboutPanel()
        {
            var aboutProvider = container.Resolve<IAboutProvider>();
            return new AboutSettingsPanel(aboutProvider);
        }

        /// <summary>
        /// Completes synchronously with the permissions panel first, then the about panel, and an
        /// empty title; subclasses can override it to change the panel set.
        /// </summary>
        public virtual Task<CompositePageMetadata> GetMetadataAsync()
        {
            var panels = new List<IPanelViewModel>();
            panels.Add(GetPermissionsPanel());
            panels.Add(GetAboutPanel());

            return Task.FromResult(new CompositePageMetadata { Title = string.Empty, Panels = panels });
        }
    }
}

/*
 * Selects, among a composite page's panels, the first one whose title equals a given string,
 * ignoring case. The constructor stores the title after base construction and applies it at once.
 * PageReload applies it again once the base reload has run. If the title is null, no panel exists,
 * or nothing matches, SelectedPanelIndex keeps its previous value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.Settings;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.ViewModels
{
    /// <summary>
    /// Provides a list of panels from which the one matching the given title is selected.
    /// </summary>
    public sealed class MultiNewsPage : PanelCompositePage
    {
        private string selectedTitle;

        public MultiNewsPage(ICompositePageMetadataProvider provider, string selectedTitle)
            : base(provider)
        {
            // The field must be set before the call below; while the base constructor runs it is
            // still null, so the override is a no-op there.
            this.selectedTitle = selectedTitle;
            UpdateSelectedPanelIndex();
        }

        protected override void UpdateSelectedPanelIndex()
        {
            var panels = this.Panels;
            if (this.selectedTitle != null && panels != null)
            {
                for (int i = 0; i < this.Panels.Count; i++)
                {
                    // With OrdinalIgnoreCase, "sports" matches a panel titled "Sports"; the break
                    // keeps the lowest index when titles repeat.
                    if (this.selectedTitle.Equals((this.Panels[i] as IPanelViewModel).Title, StringComparison.OrdinalIgnoreCase))
                    {
                        this.SelectedPanelIndex = i;
                        break;
                    }
                }
            }
        }

        public override void PageReload()
        {
            base.PageReload();
            // The base reload runs first, so the search covers the reloaded panel list.
            this.UpdateSelectedPanelIndex();            
        }
    }
}

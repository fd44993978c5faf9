/*
 * Pairs a title with a sequence of panel view models, as plain settable properties with no checks.
 */
using System.Collections.Generic;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    public sealed class CompositePageMetadata
    {
        public string Title { get; set; }

        public IEnumerable<IPanelViewModel> Panels { get; set; }
    }
}

/*
 * Contracts tying pages to panels: a page proxy receives a panel to show, and page and panel view
 * models both expose a title and the navigation lifecycle callbacks.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using ValmeTec.Phone.Common.Providers;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Platform.Instrumentation;
    using System.Diagnostics.CodeAnalysis;

    public interface IPageProxy
    {
        void SetPanel(IPanelViewModel panel);
    }

    public interface IPageViewModel : IViewModel, INavigationTarget
    {
        string Title { get; }
    }

    public interface IPanelViewModel : IViewModel, INavigationTarget
    {
        string Title { get; }
    }

    /// <summary>
    /// Load states; PanelState adds ReLoading and NoResults, which SourceListPanel sets when its
    /// list is empty.
    /// </summary>
    public enum PageState
    {
        Ready,
        Loading,
        Error,
        OfflineError,
        Uninitialized,
    }

    public enum PanelState
    {
        Loading,
        Ready,
        ReLoading,
        NoResults,
        Error,
        OfflineError,
    }
}

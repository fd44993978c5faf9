/*
 * Navigation contract: moves between pages by target string, tracks the current INavigationTarget
 * and its impression, and passes app lifecycle and connectivity events on to targets.
 */
namespace ValmeTec.Phone.Common
{
    using System.Windows.Controls;
    using ValmeTec.Phone.Common.Utils;
    using Microsoft.Phone.Controls;
    using Platform.Instrumentation;

    public interface INavigationService : INavigationTarget
    {
        void Navigate(string target, string context = "Navigation");
        bool IsFirstPage();
        void GoBack();
        void RemoveBackEntry();
        INavigationTarget GetCurrent();
        void SetCurrent(INavigationTarget target);
        string GetCurrentUri();
        void SetCurrentImpression(ImpressionView impression);
        ImpressionView GetCurrentImpression();
    }

    /// <summary>
    /// Lifecycle and connectivity callbacks that pages and panels implement; INavigationService
    /// implements them too.
    /// </summary>
    public interface INavigationTarget
    {
        void OnInitialize();
        void OnReturn();
        void OnResume();
        void OnSuspend();
        void OnConnected();
        void OnDisconnected();
    }
}

/*
 * Progress and status contract: pending events are added and removed, messages are shown with a
 * 1000 millisecond timeout unless one is given, header text can be removed or resumed, and network
 * state refreshed.
 */
namespace ValmeTec.Phone.Common
{
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Platform.Instrumentation;

    public interface IProgressService
    {
        void UpdateNetworkState();
        void AddEvent();
        void RemoveEvent();
        void AddMessage(string message, int timeoutInMilliseconds = 1000);
        void AddMessage(string message, bool changeOnNextMessage = false, int timeoutInMilliseconds = 1000);
        void RemoveAppHeaderText();
        void ResumeAppHeaderText();
    }
}

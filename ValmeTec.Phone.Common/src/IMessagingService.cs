/*
 * Shows and dismisses a dialog and an alert; closing the dialog passes a changes flag.
 */
namespace ValmeTec.Phone.Common
{
    using System.Runtime.CompilerServices;
    using ValmeTec.Phone.Common.Utils;
    using Platform.Instrumentation;

    public interface IMessagingService
    {
        void ShowDialog();
        void DismissDialog(bool changes);
        void ShowAlert();
        void DismissAlert();
    }
}

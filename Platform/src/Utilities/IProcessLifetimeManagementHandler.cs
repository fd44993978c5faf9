/*
 * Declares internal callbacks for activation, suspend, resume and checkpoint events.
 */
namespace Platform.Utilities
{
    internal interface IProcessLifetimeManagementHandler
    {
        void OnActivate();
        void OnSuspend();
        void OnResume();
        void OnCheckpoint();
    }
}

/*
 * Starts a cache cleanup on a thread-pool task, so callers return without waiting for it.
 */
namespace Platform.DataServices
{
    using BackgroundServices = global::BackgroundServices;

    internal sealed class CacheMaintainenceTask
    {
        internal static void CleanupCacheNow()
        {
            // The task is discarded, so callers cannot await completion or see exceptions from the
            // cleanup.
            System.Threading.Tasks.Task.Run(async () =>
            {
                (new CacheMaintainenceTask()).ExecuteTask();
            });
        }

        private void ExecuteTask()
        {
            BackgroundServices.CacheCleanup.Execute(-1);
        }
    }
}

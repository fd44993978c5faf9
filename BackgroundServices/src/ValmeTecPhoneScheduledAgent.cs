using Microsoft.Phone.Scheduler;

namespace BackgroundServices
{
    /// <summary>
    /// Base of the apps' scheduled agents. Each agent calls NotifyComplete itself, once its tiles
    /// are done, so the base never does.
    /// </summary>
    public class ValmeTecPhoneScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// How long the agent waits for the app to finish its own cache clean-up; the agent's run
        /// is short, so it does not wait longer and leaves the files to the next run.
        /// </summary>
        private const int CacheCleanupWaitMilliseconds = 2000;

        protected override void OnInvoke(ScheduledTask task)
        {
            // The agent's share of the cache clean-up: the files the app listed in its .del files.
            CacheCleanup.Execute(CacheCleanupWaitMilliseconds);
        }
    }
}

using Microsoft.Phone.Scheduler;

namespace BackgroundServices
{
    /// <summary>
    /// Base of the apps' scheduled agents. Each agent calls NotifyComplete itself, once its tiles
    /// are done, so the base never does.
    /// </summary>
    public class ValmeTecPhoneScheduledAgent : ScheduledTaskAgent
    {
        protected override void OnInvoke(ScheduledTask task)
        {
        }
    }
}

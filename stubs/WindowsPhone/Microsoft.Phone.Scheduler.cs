// Stand-in for the phone's Microsoft.Phone.Scheduler: the scheduled agent that the phone (here the
// PhoneHost program) invokes on a thread of its own and that ends with NotifyComplete.
using System;
using System.Threading;

namespace Microsoft.Phone.Scheduler
{
    public class ScheduledTask
    {
        public string Name { get; set; }
    }

    public abstract class ScheduledTaskAgent
    {
        readonly ManualResetEvent completed = new ManualResetEvent(false);

        protected virtual void OnInvoke(ScheduledTask task)
        {
        }

        protected void NotifyComplete()
        {
            completed.Set();
        }

        /// <summary>
        /// What the phone does: runs OnInvoke on a new thread and waits until the agent calls
        /// NotifyComplete. False when the agent did not call it within the time, or failed first.
        /// </summary>
        internal bool Invoke(ScheduledTask task, TimeSpan timeout, out Exception failure)
        {
            Exception thrown = null;
            Thread thread = new Thread(() =>
            {
                try { OnInvoke(task); }
                catch (Exception ex) { thrown = ex; completed.Set(); }
            }) { IsBackground = true, Name = task.Name };
            thread.Start();
            bool done = completed.WaitOne(timeout);
            failure = thrown;
            return done && thrown == null;
        }
    }
}

// Stand-in for the phone's Microsoft.Phone.Scheduler: the scheduled agent that the phone (here the
// PhoneHost program) invokes on a thread of its own and that ends with NotifyComplete.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Phone.Scheduler
{
    public class ScheduledTask
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime ExpirationTime { get; set; }
    }

    public class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name)
        {
            Name = name;
        }
    }

    public class ResourceIntensiveTask : ScheduledTask
    {
        public ResourceIntensiveTask(string name)
        {
            Name = name;
        }
    }

    public static class ScheduledActionService
    {
        const string TasksFile = "__ScheduledActions";

        static Dictionary<string, ScheduledTask> Read() => PhoneStore.Read<Dictionary<string, ScheduledTask>>(TasksFile) ?? new Dictionary<string, ScheduledTask>();

        public static ScheduledTask Find(string name)
        {
            ScheduledTask task;
            return Read().TryGetValue(name, out task) ? task : null;
        }

        public static void Add(ScheduledTask action)
        {
            Dictionary<string, ScheduledTask> tasks = Read();
            if (tasks.ContainsKey(action.Name))
                throw new InvalidOperationException("A scheduled action with this name exists already: " + action.Name);
            tasks.Add(action.Name, action);
            PhoneStore.Write(TasksFile, tasks);
        }

        public static void Remove(string name)
        {
            Dictionary<string, ScheduledTask> tasks = Read();
            if (!tasks.Remove(name))
                throw new InvalidOperationException("No scheduled action has this name: " + name);
            PhoneStore.Write(TasksFile, tasks);
        }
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

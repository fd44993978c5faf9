using System;
using Microsoft.Phone.Scheduler;

namespace Platform.AgentManagement
{
    /// <summary>
    /// Wrappers for management of background agents
    /// </summary>
    public class ManagementService : IManagementService
    {
        /// <summary>
        /// Schedules a periodic task, replacing any existing task with the same name. The task expires after 14 days.
        /// </summary>
        /// <param name="taskName">Name to use to identify the task in the list of scheduled actions</param>
        /// <param name="taskDescription">Description of the task.</param>
        public void ScheduleAsPeriodicTask(string taskName, string taskDescription)
        {
            // Find returns null when no action has this name or the action is not a PeriodicTask,
            // and then no removal is attempted.
            PeriodicTask periodicTask = ScheduledActionService.Find(taskName) as PeriodicTask;

            if (periodicTask != null)
            {
                try
                {
                    // A name can be scheduled only once, so the old task is removed before Add.
                    // Failures are ignored so that scheduling still goes ahead.
                    ScheduledActionService.Remove(taskName);
                }
                catch (Exception)
                {
                }
            }

            // Create a new task 
            periodicTask = new PeriodicTask(taskName) { Description = taskDescription, ExpirationTime = DateTime.Now.AddDays(14) };

            try
            {
                // Add failures are swallowed, so the caller gets no sign when the task was not
                // scheduled.
                ScheduledActionService.Add(periodicTask);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Schedules a resource-intensive task, replacing any existing task with the same name. The task expires after 14 days.
        /// </summary>
        public void ScheduleAsResourceIntensiveTask(string taskName, string taskDescription)
        {
            this.Remove(taskName);
            try
            {
                ScheduledActionService.Add(new ResourceIntensiveTask(taskName) { Description = taskDescription, ExpirationTime = DateTime.Now.AddDays(14) });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops the task: it is taken off the schedule.
        /// </summary>
        public void Stop(string taskName)
        {
            this.Remove(taskName);
        }

        /// <summary>
        /// Removes this schedule from the background service queue
        /// </summary>
        /// <param name="taskName">The name of the schedule to remove.</param>
        public void Remove(string taskName)
        {
            try
            {
                // Errors are ignored, so calling this for a task that is not scheduled does
                // nothing visible.
                ScheduledActionService.Remove(taskName);
            }
            catch (Exception)
            {
            }
        }
    }
}

namespace Platform.AgentManagement
{
    /// <summary>
    /// Interface to be implemented by the Management Service. 
    /// <remarks>The implementation of the Management Service is expoected to be a sealed class. This implies that if the 
    /// method signature on this interface is every changed, the consumers of management service need not be recompiled and this interface only
    /// ensures a common contract. Do not change the method signature on this interface. </remarks>
    /// </summary>
    internal interface IManagementService
    {
        /// <summary>
        /// Schedules a time interval based task.
        /// </summary>
        /// <param name="taskName">The task name whose handler is invoked when the task is triggered.</param>
        /// <param name="taskDescription">The task description</param>
        void ScheduleAsPeriodicTask(string taskName, string taskDescription);

        /// <summary>
        /// Schedules a task to be executed when certain conditions are met e.g. when the device is charging or connected to Wifi.
        /// This is executed in the context of the background tasks executed when the device is in I/O intensive mode i.e. connected to a power source
        /// and connected to wifi.
        /// </summary>
        /// <param name="taskName">The task name whose handler is invoked when the task is triggered.</param>
        /// <param name="taskDescription">The task description</param>
        void ScheduleAsResourceIntensiveTask(string taskName, string taskDescription);

        /// <summary>
        /// Stops all the background tasks matching the task name.
        /// </summary>
        /// <param name="taskName">The task name whose handler is invoked when the task is triggered.</param>
        void Stop(string taskName);

        /// <summary>
        /// Removes all background tasks that match the task name.
        /// </summary>
        /// <param name="taskName">The task name whose handler is invoked when the task is triggered.</param>
        void Remove(string taskName);
    }
}

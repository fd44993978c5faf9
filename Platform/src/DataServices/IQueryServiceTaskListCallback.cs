namespace Platform.DataServices
{
    /// <summary>
    /// Interface to encapsulate callbacks which the query service task list should exeucte.
    /// </summary>
    internal interface IQueryServiceTaskListCallback
    {
        /// <summary>
        /// Notification received when a task is added to the query service list. This is
        /// not invoked if the task is a duplicate.
        /// </summary>
        /// <param name="taskDescriptor">The task that was added.</param>
        void TaskAddedToList(QueryServiceTaskDescriptor taskDescriptor);

        /// <summary>
        /// Notification recieved when a task is removed from the list.
        /// </summary>
        void TaskRemovedFromList();

        /// <summary>
        /// Notification recieved when a task is the new max items in list.
        /// </summary>
        void ListMaxCapacityReached(int numItemsToPurge);
    }
}

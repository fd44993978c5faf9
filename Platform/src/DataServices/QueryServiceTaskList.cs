using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Platform.Diagnostics;

namespace Platform.DataServices
{
    /// <summary>
    /// Represents a task which should be added while prefetching.
    /// Cancels task if necessary.
    /// </summary>
    internal class QueryServiceTaskList
    {
        /// <summary>
        /// Default number of tasks the list keeps before the overflow margin is reached.
        /// </summary>
        private const int defaultTrueMaxCapacity = 200;

        /// <summary>
        /// Represents a list of tasks
        /// </summary>
        internal List<QueryServiceTaskDescriptor> taskList;

        /// <summary>
        /// Size of the list at which the callback is told that the maximum capacity is reached.
        /// </summary>
        internal int purgeWhenCapacityReaches;

        /// <summary>
        /// The number of tasks the list must capacitate.
        /// </summary>
        internal int maxCapacity;

        /// <summary>
        /// Instantiates an <see cref="QueryServiceTaskList"/>. Automatically initializes the <see
        /// cref="taskList"/> field.
        /// </summary>
        public QueryServiceTaskList(int capacity = defaultTrueMaxCapacity)
            : this(new List<QueryServiceTaskDescriptor>(), null, capacity)
        {
        }

        public QueryServiceTaskList(IQueryServiceTaskListCallback pCallback, int capacity = defaultTrueMaxCapacity)
            : this(new List<QueryServiceTaskDescriptor>(), pCallback, capacity)
        {
        }

        /// <summary>
        /// Guards taskList; any code touching taskList directly must take this lock as well.
        /// </summary>
        public object classLock = new Object();



        /// <summary>
        /// This delta will determine when the oldest tasks will get purged. So, if maxCapacity is 200, and delta is
        /// default, purge will happen when we hit 220 in size, and attempts to add the 221st task, and reduces the size of last 
        /// task list to 200 by removing the oldest ones.
        /// </summary>
        internal const int defaultOverflowSize = 20;

        /// <summary>
        /// Instantiates a <see cref="QueryServiceTaskList"/>
        /// </summary>
        /// <param name="queryServiceTasks">Existing query service tasks to add.</param>
        /// <param name="pCallback"></param>
        /// <param name="capacity">The number of tasks the list must capacitate before it releases memory on new tasks.</param>
        /// <param name="delta"></param>
        internal QueryServiceTaskList(List<QueryServiceTaskDescriptor> queryServiceTasks, IQueryServiceTaskListCallback pCallback, int capacity = defaultTrueMaxCapacity, int delta = defaultOverflowSize)
        {
            this.taskList = queryServiceTasks;
            this.Callback = pCallback;
            this.maxCapacity = capacity;
            // For example, a capacity of 200 and a delta of 20 give a purge threshold of 220.
            this.purgeWhenCapacityReaches = capacity + delta;
        }

        /// <summary>
        /// Gets or sets the Callback.
        /// </summary>
        internal IQueryServiceTaskListCallback Callback { get; set; }
        private static LogCategory classLogger = new LogCategory(typeof(QueryServiceTaskList));
        /// <summary>
        /// Adds a task.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(QueryServiceTaskDescriptor item)
        {
            // The count is read under the lock, and the callback fires whenever the list holds at
            // least the threshold number of tasks, passing the delta, 20 by default.
            if (this.GetCount() >= this.purgeWhenCapacityReaches && this.Callback != null)
            {
                // Runs before the new item is added, so the callback can trim the list first.
                this.Callback.ListMaxCapacityReached(this.purgeWhenCapacityReaches - this.maxCapacity);
            }
            // The lock covers only the Add; the callback below runs outside it.
            lock (classLock)
            this.taskList.Add(item);
            if (this.Callback != null)
            {
                this.Callback.TaskAddedToList(item);
            }
        }

        public void Remove(QueryServiceTaskDescriptor item)
        {
            lock (classLock)
            this.taskList.Remove(item);
            if (this.Callback != null)
            {
                this.Callback.TaskRemovedFromList();
            }
        }

        /// <summary>
        /// Gets the top n tasks by priority.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>Returns top n tasks.</returns>
        public IList<QueryServiceTaskDescriptor> GetTopNTasksByPriority(int n)
        {
            lock (classLock)
            return GetTasksByPriority(n);
        }

        /// <summary>
        /// Gets the duplicate element.
        /// </summary>
        /// <param name="taskDescriptor">The task descriptor.</param>
        /// <returns>Returns item.</returns>
        public IList<QueryServiceTaskDescriptor> GetDuplicates(QueryServiceTaskDescriptor taskDescriptor)
        {
            // Matches by request hash, so the result includes the given descriptor itself if it is
            // in the list.
            List<QueryServiceTaskDescriptor> query;
            lock (classLock)
            query = this.taskList.Where(i =>
                        i.DataProviderRequest.RetrieveHash() == taskDescriptor.DataProviderRequest.RetrieveHash()).ToList();
            return query;
        }

        /// <summary>
        /// Gets the bottom n tasks by priority.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>Returns items.</returns>
        public IList<QueryServiceTaskDescriptor> GetBottomNTasksByPriority(int n)
        {
            IList<QueryServiceTaskDescriptor> tasks;
            lock (classLock)
            {
                // Sorting covers only eligible tasks, so ineligible ones are never returned as
                // bottom tasks either.
                tasks = this.GetTasksByPriority(this.taskList.Count);
                tasks = tasks.Reverse().Take(n).ToList();
            }
            return tasks;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <returns>Returns count.</returns>
        public int GetCount()
        {
            int count;

            lock (classLock)
            count = this.taskList.Count();

            return count;
        }

        /// <summary>
        /// Cancels and removes all tasks.
        /// </summary>
        /// <returns>Returns the removed tasks.</returns>
        public IList<QueryServiceTaskDescriptor> CancelAndClear()
        {
            IList<QueryServiceTaskDescriptor> query;

            lock (classLock)
            {
                // A snapshot is taken because CancelOperationAndRemoveItem removes from taskList
                // while iterating its argument.
                query = this.taskList.ToList();
                this.CancelOperationAndRemoveItem(query);
            }

            return query;
        }

        public IList<QueryServiceTaskDescriptor> CancelAndClear(String token)
        {
            // users can send in a token and a list of id's as well
            string group, sub;
            // A group plus subgroup matches both ids; a group alone matches any task in that group
            // that has a token. With no group, query stays empty and nothing is cancelled.
            QueryServiceController.Instance.ParseToken(token, out group, out sub);

            IList<QueryServiceTaskDescriptor> query;
            lock (classLock)
            {
                query = new List<QueryServiceTaskDescriptor>();
                if (group != null && sub != null)
                {
                    // Starts from the parsed ids, so a task whose GroupId or SubgroupId is null
                    // never matches.
                    query = this.taskList.Where(i => group.Equals(i.GroupId) && sub.Equals(i.SubgroupId)).ToList();
                }
                else if (group != null)
                {
                    query = this.taskList.Where(i => i.Token != null && group.Equals(i.GroupId)).ToList();
                }

                CancelOperationAndRemoveItem(query);
            }
            return query;
        }

        /// <summary>
        /// Callers must hold classLock and must pass a list other than taskList, since items are
        /// removed from taskList during the loop.
        /// </summary>
        private void CancelOperationAndRemoveItem(IList<QueryServiceTaskDescriptor> itemsToRemove)
        {
            // cancel the prefetch op
            foreach (QueryServiceTaskDescriptor item in itemsToRemove)
            {
                classLogger.WriteInfoDelegate(() =>
                   string.Format(CultureInfo.InvariantCulture,
                        "Cancelling prefetch op :: {0}", new Object[] { item.DataProviderRequest.Url }));
                // Cancels before removing so work already running sees the cancellation.
                item.CancellationTokenSource.Cancel();
                this.taskList.Remove(item);
                // notify the query service controller the number of tasks I cancelled.
                QueryServiceController.Instance.IncrementPrefetchCancelledCount(item.Token);
            }
        }

        /// <summary>
        /// Retrieves top N tasks.
        /// </summary>
        /// <param name="n">N may be atmost taskList.Count.</param>
        /// <returns>Returns the tasks.</returns>
        private IList<QueryServiceTaskDescriptor> GetTasksByPriority(int n)
        {
            // Uses one timestamp for all tasks so eligibility is consistent across the sort.
            DateTimeOffset now = DateTime.Now.ToUniversalTime();

            // Lower numeric priority values come first, and among equal priorities the oldest
            // creation time comes first; tasks that are running or not yet due are left out.
            var items = taskList.Where(i=> i.IsUnscheduledOrScheduledButExpiredTask(now))
                                .OrderBy(i => (int)i.Priority).ThenBy(i => i.CreationTime);

            // Take returns fewer than n items when fewer tasks are eligible.
            return items.Take(n).ToList();
        }

    }
}

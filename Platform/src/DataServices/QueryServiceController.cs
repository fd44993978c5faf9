/*
 * Runs query-service fetches and drives a timer-based prefetch queue for the whole app through one
 * lazily created controller. ExecuteQueryServiceTask resolves the descriptor's cache, hands the
 * download to a new QueryServiceOperation, and afterwards either stamps the result with the
 * descriptor's token or records a failure. Prefetch descriptors enter the task list, and list,
 * lifetime and network events re-arm a one-shot ThreadPoolTimer. Its callback re-checks the
 * prefetch conditions, starts the top-priority tasks on the thread pool, and on each completion
 * re-queues periodic tasks or re-arms the timer. Suspended requests block on manual-reset gates
 * driven by network and navigation events, and per-token counters raise a completion event once a
 * subgroup's tasks are all executed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using Windows.System.Threading;
using Platform.Configuration;
using Platform.Diagnostics;
using Platform.Networking;
using Windows.UI.Core;

namespace Platform.DataServices
{
    using Utilities;

    /// <summary>
    /// Manages aspects of the query service (fetch and prefetch). Uses the task list to get tasks to process. 
    /// Handles prefetch task processing queue and updating lifetime management.
    /// </summary>
    class QueryServiceController : IQueryServiceTaskListCallback, IProcessLifetimeManagementHandler, IDisposable
    {
        #region Singleton

        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe execution-and-publication
        /// mode, so concurrent first reads of Instance still create exactly one controller.
        /// </summary>
        private static readonly Lazy<QueryServiceController> instance = new Lazy<QueryServiceController>(() =>
        {
            return new QueryServiceController();
        });

        static LogCategory classLogger =
            new LogCategory(typeof(QueryServiceController));

        /// <summary>
        /// Shared entry point; the completion code in ProcessNextItemsInTaskListAsync adjusts the
        /// prefetch counter through this property rather than through this.
        /// </summary>
        public static QueryServiceController Instance
        {
            get { return instance.Value; }
        }

        #endregion
        #region Fields

        /// <summary>
        /// The task list with all fetch or prefetch tasks.
        /// </summary>
        internal QueryServiceTaskList taskList;

        /// <summary>
        /// Timer used to process the prefetch tasks
        /// </summary>
        internal ThreadPoolTimer prefetchTimer;

        /// <summary>
        /// Guards cancelling and replacing prefetchTimer, so two concurrent UpdatePrefetchTimer
        /// calls cannot both create a timer.
        /// </summary>
        internal object prefetchTimerLock = new object();
        /// <summary>
        /// Held by CheckAndProcessTaskList so overlapping timer callbacks check capacity and launch
        /// tasks one at a time.
        /// </summary>
        internal object prefetchExecutionLock = new object();

        /// <summary>
        /// Indicates if pre-fetching is allowed.
        /// </summary>
        internal bool prefetchingEnabled;

        /// <summary>
        /// Created unsignaled, so a request suspended before any network status change stays
        /// blocked until ResumeQueryServiceTasks sets it.
        /// </summary>
        private readonly ManualResetEvent onlineGate; // Manual-reset event that is signaled when online, and reset when offline
        /// <summary>
        /// Set by BeforeNavigate and cleared by AfterNavigate; a suspended request that wakes on it
        /// throws TaskCanceledException.
        /// </summary>
        private readonly ManualResetEvent navigationGate; // Manual-reset event that is signaled when navigation begins
        /// <summary>
        /// Set once in SuspendQueryServiceTask and never cleared in this class, so the
        /// first-suspension event fires once per controller.
        /// </summary>
        private bool suspendedEvent;   // Indicates that "first_network_request_suspended" event has been raised.

        /// <summary>
        /// Keeps track of number of requests from fetch
        /// </summary>
        public int activeFetchRequestsCount;

        /// <summary>
        /// Keeps track of number of requests from prefetch
        /// </summary>
        public int activePrefetchRequestsCount;

        /// <summary>
        /// Keeps a count of any prefetch requests'request processed, including completed, cancelled, failed
        /// , rejected and purged.
        /// </summary>
        private Dictionary<string, PrefetchGroupProgress> PrefetchProgressGroups;

        /// <summary>
        /// object used to support thread safe operations on the prefetch progress groups
        /// </summary>
        internal object prefetchProgressLock = new object();

        #endregion

        /// <summary>
        /// Default construction builds a task list with the argument 200 and then reads the
        /// prefetch switch from the manifest.
        /// </summary>
        internal QueryServiceController() : this(new QueryServiceTaskList(200))
        {
        }

        /// <summary>
        /// Takes the prefetch on/off switch from the manifest's prefetching section.
        /// </summary>
        internal QueryServiceController(QueryServiceTaskList taskList)
            : this(taskList, Platform.Configuration.ConfigurationManager.Manifest.Prefetching.EnablePrefetching)
        {
        }

        /// <summary>
        /// Makes the controller the task list's callback, so list changes re-arm the timer and
        /// update counters. It also subscribes to network status changes, which drive the online
        /// gate. Both gates start unsignaled.
        /// </summary>
        internal QueryServiceController(QueryServiceTaskList taskList, bool prefetchingEnabled)
        {
            this.taskList = taskList;
            // The list reports additions, removals and capacity overflow through this callback, so
            // assigning it first routes those reports here before any task is added.
            this.taskList.Callback = this;

            // Hook up to network status change events
            NetworkManager.NetworkStatusChanged += this.OnNetworkStatusChange;

            // Store the prefetch flag
            this.prefetchingEnabled = prefetchingEnabled;

            // Create the online gate
            this.onlineGate = new ManualResetEvent(false);

            // Populate the navigation gate
            this.navigationGate = new ManualResetEvent(false);

            // Clear first network_suspension_event flag.
            this.suspendedEvent = false;

            // Create prefetch progress counters.
            this.PrefetchProgressGroups = new Dictionary<string, PrefetchGroupProgress>();
        }

        /// <summary>
        /// Flags the descriptor as running for the whole call, so ListMaxCapacityReached cannot
        /// purge it mid-flight. It then resolves the cache and awaits the download. Exceptions are
        /// logged and rethrown. In every case the finally block clears the flag and either records
        /// a failure for the token or stamps the token on the result.
        /// </summary>
        public async Task<ResponseData> ExecuteQueryServiceTask(QueryServiceTaskDescriptor taskDescriptor
            , IProgress<QueryServiceProgress> progress, CancellationToken cancellationToken = default(CancellationToken))
        {
            taskDescriptor.IsRunning = true;
            // The cache is looked up by the descriptor's CacheId on each call and stored on the
            // descriptor that is passed to the download operation.
            ICache dataCache = await GetCacheToUseAsync(taskDescriptor);
            taskDescriptor.dataCache = dataCache;
            ResponseData downloadResult = null;
            try
            {
                Task<ResponseData> runQueryTask = RunQueryServiceOperation(taskDescriptor, progress, cancellationToken);
                downloadResult = await runQueryTask;
            }
            catch (Exception ex)
            {
                // The full exception text is logged at error level before rethrowing, so callers
                // still see the original exception.
                classLogger.WriteErrorDelegate(() => ex.ToString());
                throw;

            }
            finally
            {
                taskDescriptor.IsRunning = false;
                // downloadResult stays null when the download threw, so both a null result and an
                // exception count as one failure for the token's subgroup. Success is not counted
                // here.
                if (downloadResult == null)
                {
                    IncrementPrefetchFailedCount(taskDescriptor.Token);
                }
                else
                {
                    // Copying the token onto the result lets whoever receives it tie the response
                    // back to its prefetch group.
                    downloadResult.Token = taskDescriptor.Token;
                }
            }

            return downloadResult;
        }

        /// <summary>
        /// A fresh QueryServiceOperation is made per call, and its task is returned unawaited, so
        /// any exception surfaces at the await in ExecuteQueryServiceTask.
        /// </summary>
        private static Task<ResponseData> RunQueryServiceOperation(QueryServiceTaskDescriptor taskDescriptor,
            IProgress<QueryServiceProgress> progress, CancellationToken cancellationToken = default(CancellationToken))
        {
            QueryServiceOperation networkFetchOperation = new QueryServiceOperation();
            Task<ResponseData> nfTask = null;
            nfTask = networkFetchOperation.DownloadDataAsync(taskDescriptor, progress,cancellationToken);
            return nfTask;
        }

        /// <summary>
        /// Public route into the prefetch queue; going through AddPrefetchTaskToList applies the
        /// default token and the bundle count.
        /// </summary>
        public void AddQueryServicePrefetchTask(QueryServiceTaskDescriptor taskDescriptor)
        {
            AddPrefetchTaskToList(taskDescriptor);
        }
        /// <summary>
        /// Blocks the calling thread rather than awaiting. It only does anything when
        /// EnableAutoRefresh is true; otherwise it returns at once. It returns normally only after
        /// the online gate is signaled, and throws TaskCanceledException when navigation begins or
        /// the token is cancelled. UI events announce the suspension and the resumption when the
        /// request asks for messaging.
        /// </summary>
        public void SuspendQueryServiceTask(DataProviderRequest dataProviderRequest, IProgress<QueryServiceProgress> progress, CancellationToken token)
        {
            classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Suspending request for {0}", dataProviderRequest.Url));

            if (dataProviderRequest.EnableAutoRefresh)
            {
                if (!suspendedEvent)
                {
                    // Raise Auto retry state change event, only once per session.
                    Process.RaisePlatformUIEvent("first_network_request_suspended", new PlatformUIEvent());
                    suspendedEvent = true;
                }

                // The messaging enum value is sent as the event's integer Code, so the UI can
                // choose which message to show.
                if (dataProviderRequest.SuspendMessaging != QueryServiceMessaging.None)
                {
                    // Raise SuspendMessageCode only when messages need to be displayed in UI.
                    Process.RaisePlatformUIEvent("network_request_suspended",
                        new PlatformUIEvent() { Code = (int)dataProviderRequest.SuspendMessaging });
                }

                QueryServiceOperation.ReportQueryServiceProgress(progress, QueryServiceStatusCode.Suspending, "Suspending", null);
                // IsSuspended is set and the clock restarted just before blocking, so the clock
                // measures only the wait.
                dataProviderRequest.IsSuspended = true;
                dataProviderRequest.SuspendedClock.Restart();
                // The array order matters: WaitAny returns the lowest index among signaled
                // handles. If the network is online while navigation is also signaled, index 0
                // wins and the request resumes instead of being cancelled.
                WaitHandle[] handles = new WaitHandle[] { onlineGate, navigationGate, token.WaitHandle };
                int index = WaitHandle.WaitAny(handles);
                // Index 1 is the navigation gate and index 2 is the cancellation token's handle;
                // either one abandons the request.
                if (index == 1 || index == 2) // Navigation gate or cancellation token
                {
                    throw new TaskCanceledException();
                }

                dataProviderRequest.SuspendedClock.Stop();

                // remaining is RetryDelay minus the time spent waiting, clamped at zero. With
                // RetryDelay 30 and 12 seconds suspended, remaining is 18; after 45 seconds it is
                // 0. In this method the value is only logged and reported in progress.
                double elapsed = dataProviderRequest.SuspendedClock.Elapsed.TotalSeconds;
                double remaining = ConfigurationManager.Manifest.Networking.RetryDelay - elapsed;
                remaining = remaining > 0 ? remaining : 0;

                classLogger.WriteInfoDelegate(() => string.Format(CultureInfo.InvariantCulture, "Resuming request for {0} after {1} seconds, with {2} seconds remaining", dataProviderRequest.Url, elapsed, remaining));
                // Progress carries the status code and text; the last argument is null.
                QueryServiceOperation.ReportQueryServiceProgress(progress, QueryServiceStatusCode.Resuming, "Resuming after " + elapsed + " seconds, " + remaining + " seconds remain", null);

                if (dataProviderRequest.SuspendMessaging != QueryServiceMessaging.None)
                {
                    // Raise NetworkReqResumed event when messages need to be displayed in UI.
                    Process.RaisePlatformUIEvent("network_request_resumed",
                        new PlatformUIEvent() { Code = (int)dataProviderRequest.SuspendMessaging });
                }
            }
        }

        /// <summary>
        /// Setting the manual-reset gate releases every request blocked in SuspendQueryServiceTask
        /// at once. It stays set, so later suspensions pass straight through until the gate is
        /// reset.
        /// </summary>
        public void ResumeQueryServiceTasks()
        {
            this.onlineGate.Set();
        }

        /// <summary>
        /// Resetting makes later SuspendQueryServiceTask calls block again until the network
        /// returns or navigation or cancellation intervenes.
        /// </summary>
        public void SuspendQueryServiceTasks()
        {
            this.onlineGate.Reset();
        }

        /// <summary>
        /// Empties the whole prefetch list and clears every progress counter before notifying
        /// anyone. Each cancelled item's failure handler then runs on the UI dispatcher, one after
        /// another, so the handlers already see cleared progress.
        /// </summary>
        public async Task CancelPrefetchOperations()
        {
            var items = taskList.CancelAndClear();
            ResetPrefetchProgressCount();
            foreach (var item in items)
            {
                await InvokeFailureHandler(item);
            }
        }

        /// <summary>
        /// Token-scoped variant: blank tokens do nothing. Otherwise it cancels only the items for
        /// this token and resets only the progress of its group or subgroup before notifying the
        /// failure handlers.
        /// </summary>
        public async Task CancelPrefetchOperations(string token)
        {
            if (string.IsNullOrWhiteSpace(token)) { return; }
            var items = taskList.CancelAndClear(token);
            ResetPrefetchProgressCount(token);
            // CancelAndClear(token) gives an empty list when nothing matched, and the progress for
            // the token has already been reset at that point.
            if (items == null) { return; }
            foreach (var item in items)
            {
                await InvokeFailureHandler(item);
            }
        }

        #region IProcessLifetimeManagementHandler

        /// <summary>
        /// Activation arms the prefetch timer, provided CanExecutePrefetchOperations allows it,
        /// between the two log lines.
        /// </summary>
        public void OnActivate()
        {
            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Beginning query service controller initialization."));
            HandleResumeAndActivateEvent();
            classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Finished query service controller initialization."));
        }

        public void OnResume()
        {
            HandleResumeAndActivateEvent();
        }

        /// <summary>
        /// No checkpoint work is needed; the timer is only cancelled on suspend.
        /// </summary>
        public void OnCheckpoint()
        {
        }

        /// <summary>
        /// Cancels the pending timer without rescheduling; prefetches already running are not
        /// stopped here.
        /// </summary>
        public void OnSuspend()
        {
            this.UpdatePrefetchTimer(false);
        }

        #endregion


        /// <summary>
        /// Signals the navigation gate, so every request blocked in SuspendQueryServiceTask throws
        /// TaskCanceledException unless the online gate is also set. Until AfterNavigate resets it,
        /// any new suspension while offline is cancelled immediately.
        /// </summary>
        public void BeforeNavigate()
        {
            this.navigationGate.Set();
        }

        public void AfterNavigate()
        {
            this.navigationGate.Reset();
        }

        /// <summary>
        /// Called from both OnActivate and OnResume; re-arms the timer only if
        /// CanExecutePrefetchOperations allows it.
        /// </summary>
        public void HandleResumeAndActivateEvent()
        {
            this.UpdatePrefetchTimer(true);
        }

        /// <summary>
        /// Only user fetch completions re-arm the timer here; prefetch completions re-arm it in
        /// ProcessNextItemsInTaskListAsync.
        /// </summary>
        public void HandleNetworkFetchCompleteEvent(QueryServiceTaskDescriptor taskDescriptor)
        {
            if (!taskDescriptor.IsPrefetchOperation)
            {
                // If user fetch request completes, then start the prefetch timer
                this.UpdatePrefetchTimer(true);
            }
        }

        #region IQueryServiceTaskListCallback implementation

        /// <summary>
        /// Each notification that a task was added re-arms the timer and adds one to its subgroup's
        /// total. Tokens that are blank, the default token, or have no subgroup part are not
        /// counted.
        /// </summary>
        void IQueryServiceTaskListCallback.TaskAddedToList(QueryServiceTaskDescriptor taskDescriptor)
        {
            this.UpdatePrefetchTimer(true);
            IncrementPrefetchTotalCount(taskDescriptor.Token);
        }

        void IQueryServiceTaskListCallback.TaskRemovedFromList()
        {
            this.UpdatePrefetchTimer(true);
        }

        /// <summary>
        /// Asks the list for its numItemsToPurge lowest-priority tasks and removes only those not
        /// running, recording each as purged. Running tasks are skipped, so fewer may be removed:
        /// asked for 3 with one running, 2 are removed.
        /// </summary>
        void IQueryServiceTaskListCallback.ListMaxCapacityReached(int numItemsToPurge)
        {
            var itemstoRemove = this.taskList.GetBottomNTasksByPriority(numItemsToPurge);
            foreach (QueryServiceTaskDescriptor item in itemstoRemove)
            {
                if (!item.IsRunning)
                {
                    this.taskList.Remove(item);
                    IncrementPrefetchPurgedCount(item.Token);
                }
            }
        }

        #endregion

        /// <summary>
        /// Checks in order: prefetching enabled and network available, active fetches not above the
        /// allowed maximum, a non-empty list, and a free concurrency slot. The out value is the
        /// free slot count: 3 allowed prefetches with 1 active gives 2. The fetch test uses &gt;,
        /// so with a maximum of 2, prefetch still runs while 2 fetches are active but not while 3
        /// are.
        /// </summary>
        private bool CanExecutePrefetchOperations(out int numberOfTasksToRun)
        {
            numberOfTasksToRun = 0;
            if (!this.prefetchingEnabled || !NetworkManager.Instance.IsNetworkAvailable)
            {
                return false;
            }

            int maxAllowableFetches = GetMaxConcurrentFetchesToAllowPrefetch();
            if (this.activeFetchRequestsCount > maxAllowableFetches)
            {
                return false;
            }

            // Not more than the allowed concurrent prefetch operations are running and there is at least one item in the prefetch task list
            if (this.taskList.GetCount() <= 0)
            {
                return false;
            }

            // For cost suggestions other than Conservative and Standard this is 0, so
            // numberOfTasksToRun is at most 0 and prefetching stops.
            int concurrentPrefetchCount = GetConcurrentPrefetchCount();
            numberOfTasksToRun = concurrentPrefetchCount - this.activePrefetchRequestsCount;
            if (numberOfTasksToRun <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every call cancels any pending timer first, so repeated calls restart the interval
        /// rather than stacking timers. When rescheduleTimer is false, or the prefetch conditions
        /// fail, the method only cancels. The timer is one-shot (CreateTimer), so each run depends
        /// on another call to arm the next one.
        /// </summary>
        private void UpdatePrefetchTimer(bool rescheduleTimer)
        {
            lock (prefetchTimerLock)
            {
              if (this.prefetchTimer != null)
                {
                    this.prefetchTimer.Cancel();
                    this.prefetchTimer = null;
                }

                // Start the timer only if network is available and there is at least one prefetch task in the list
                int numberOfTasksToRun;
                if (rescheduleTimer && CanExecutePrefetchOperations(out numberOfTasksToRun))
                {
                    // The delay depends on the current network cost suggestion; see
                    // GetPrefetchIntervalInMilliseconds.
                    int interval = GetPrefetchIntervalInMilliseconds();
                    this.prefetchTimer = ThreadPoolTimer.CreateTimer(
                        new TimerElapsedHandler(this.CheckAndProcessTaskList),
                        TimeSpan.FromMilliseconds(interval));
                }
            }
        }

        private async Task<ICache> GetCacheToUseAsync(QueryServiceTaskDescriptor taskDescriptor)
        {
            // The cache is looked up by the descriptor's CacheId; the result is returned as is.
            ICache configuredCache = await CacheManager.Instance.GetCacheByIdAsync(taskDescriptor.CacheId, false);
            return configuredCache;
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. The conditions are checked again because the
        /// network, load or list may have changed since the timer was armed. Launching happens
        /// inside the lock, but the launch method does not wait for the downloads, so the lock is
        /// held only while tasks are started.
        /// </summary>
        private void CheckAndProcessTaskList(ThreadPoolTimer originTimer)
        {
            int numberOfTasksToRun;
            lock (prefetchExecutionLock) // prevent multiple threads from triggering, soon ones will go into this check and find no tasks to pick up.
            {
                /* Timer can go off in network and battery saver modes, if user put task list in place but has network is off,
                 * Task list has items in it, network is available, and prefetching is enabled, but max concurrent fetch are in progress.
                 * or If there are no prefetch task request in the list
                 * or if this number is less than or equal to zero, abort processing.*/
                if (!CanExecutePrefetchOperations(out numberOfTasksToRun))
                {
                    return;
                }
                this.ProcessNextItemsInTaskListAsync(numberOfTasksToRun);
            }
        }

        /// <summary>
        /// Despite the name, it returns void and does not wait. It takes up to numberOfTasksToRun
        /// top-priority descriptors. Each one is counted as active, removed from the list and
        /// started on the thread pool. A continuation is then attached per task to release
        /// counters, requeue or re-arm, and dispatch the success handler.
        /// </summary>
        private void ProcessNextItemsInTaskListAsync(int numberOfTasksToRun)
        {

                var tasks = this.taskList.GetTopNTasksByPriority(numberOfTasksToRun);
                if (tasks.Count > 0)
                {
                    var runTasks = new Task<ResponseData>[tasks.Count]; 
                    for (int i = 0; i < tasks.Count; i++)
                    {
                        var taskDescriptor = tasks[i];

                        // The active count rises before the descriptor leaves the list, so any
                        // capacity check that runs meanwhile already counts it.
                        Interlocked.Increment(ref Instance.activePrefetchRequestsCount);
                        this.RemovePrefetchTaskFromList(taskDescriptor);
                        // Without a CancellationTokenSource the task gets the default token, which
                        // can never be cancelled.
                        CancellationToken cancellationToken = taskDescriptor.CancellationTokenSource == null
                            ? default (CancellationToken)
                            : taskDescriptor.CancellationTokenSource.Token;
                       
                        // Task.Run moves the download off the timer thread, so the first loop only
                        // starts work.
                        Task<ResponseData> prefetchTask = Task.Run(async () =>
                        {
                            return await this.ExecuteQueryServiceTask(taskDescriptor, null, cancellationToken);
                        }
                        );
                        runTasks[i] = prefetchTask;
                    }

                    // need to wait in order to dispatch
                    for (int i = 0; i < tasks.Count; i++)
                    {
                        var taskDescriptor = tasks[i];
                        var prefetchTask = runTasks[i];
                        // AsyncInfo.Run starts each continuation and its IAsyncAction is
                        // discarded, so these continuations run independently of this method
                        // returning.
                        AsyncInfo.Run(async (cancellationToken) =>
                        {
                            ResponseData downloadResult = null;
                            try
                            {
                                // Awaiting rethrows any download exception; the finally block
                                // still releases counters, and the exception then leaves the
                                // lambda without reaching the success handler.
                                downloadResult = await prefetchTask;
                                if (downloadResult != null && !downloadResult.IsCachedResponse)
                                {
                                    classLogger.Write(DiagnosticLogLevel.Info,
                                        "Prefetched url : " + taskDescriptor.DataProviderRequest.Url);
                                }
                            }
                            finally
                            {
                                // These decrements balance the increment above and the bundle
                                // increment in AddPrefetchTaskToList, whatever the outcome.
                                Interlocked.Decrement(ref Instance.activePrefetchRequestsCount);
                                BundleCache.DecrementBundleTasksCount(taskDescriptor.BundleId);
                                // A positive period makes the task recurring: after, for example,
                                // 15 minutes the same descriptor goes back through
                                // AddPrefetchTaskToList, which counts the bundle and notifies the
                                // list again. Non-recurring tasks instead re-arm the timer so
                                // remaining items are picked up.
                                if (taskDescriptor.PrefetchPeriodInMinutes > 0)
                                {
                                    taskDescriptor.UpdateLastRunTime();
                                    var delay = Task.Delay(TimeSpan.FromMinutes(taskDescriptor.PrefetchPeriodInMinutes));
                                    delay.ContinueWith(parentTask => this.AddPrefetchTaskToList(taskDescriptor));
                                    /* Task removal happens on every fetch response/every prefetchCompletion, but if ProcessNextItems was called when there 
                                     * is no task in the task list, we need to reschedule so that the loaded item is fetched(ex:- QueryServicePage)
                                     */
                                }
                                else
                                {
                                    try
                                    {
                                        // A failure here is logged at info level and rethrown,
                                        // which also skips the success handler below.
                                        this.UpdatePrefetchTimer(true); 
                                    }
                                    catch (Exception ex)
                                    {
                                        classLogger.WriteInfoDelegate(() => ex.ToString());
                                        throw;
                                    }
                                }
                            }

                            if (taskDescriptor.successHandler != null)
                            {
                                // The handler runs asynchronously on the UI thread with the
                                // result, which can be null, and the destination URI text, or the
                                // literal string "null" when there is no request or URI.
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(taskDescriptor.successHandler,
                                    downloadResult,
                                    (taskDescriptor.DataProviderRequest != null &&
                                     taskDescriptor.DataProviderRequest.DestUri != null) ?
                                        taskDescriptor.DataProviderRequest.DestUri.ToString() : "null");
                            }
                        });
                    }

                }
        }

        /// <summary>
        /// Awaiting the dispatcher call makes callers' loops run failure handlers one at a time, in
        /// order. A descriptor without a handler is skipped.
        /// </summary>
        private static async Task InvokeFailureHandler(QueryServiceTaskDescriptor item)
        {
            if (item.failureHandler != null)
            {
                await Process.UIDispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        item.failureHandler.Invoke(PlatformExceptionCode.PrefetchOperationCancelled);
                    }
                );
            }
        }

        internal void AddPrefetchTaskToList(QueryServiceTaskDescriptor taskDescriptor)
        {
            // Blank tokens get the default prefetch token, which every progress counter ignores,
            // so untagged tasks never affect group progress.
            if (String.IsNullOrEmpty(taskDescriptor.Token))
            {
                taskDescriptor.Token = CancellationTokenTracker.DefaultTokenPrefetch;
            }
            // The bundle count is raised before the task enters the list, and the completion path
            // in ProcessNextItemsInTaskListAsync lowers it again.
            BundleCache.AddOrIncrementBundleTasksCount(taskDescriptor.BundleId);
            this.taskList.Add(taskDescriptor);
        }

        internal void RemovePrefetchTaskFromList(QueryServiceTaskDescriptor taskDescriptor)
        {
            // Used when a task is picked for execution, so it cannot be taken twice.
            this.taskList.Remove(taskDescriptor);
        }
        #region Prefetch progress counters

        // Keeps the "total number of requests processed" (completed, cancelled, failed, 
        // rejected, purged) by QueryService for an app lifetime. If total count == 0,
        // the UI/app caller doesn't know that we can count those operations and it doesn't know 
        // that a given button-push (for example) has resulted in prefetch data being downloaded for 
        // some subsequent page(s).  Hence, Platform can raise 
        // QueryServiceSignal.PrefetchOperationCompleted event when prefetch completed count matches
        //  total count.
        internal void IncrementPrefetchTotalCount(string token)
        {
            
            // Tokens have the form group:subgroup. For example, "checkout:page2" counts under
            // group "checkout", subgroup "page2". A token without a colon is skipped, and anything
            // after a second colon is ignored.
            if (string.IsNullOrWhiteSpace(token) || CancellationTokenTracker.DefaultTokenPrefetch.Equals(token))
            {
                return;
            }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId == null || subGroupId == null) { return; }
            lock (prefetchProgressLock)
            {
                PrefetchGroupProgress group;
                PrefetchProgressGroups.TryGetValue(groupId, out group);
                if (group == null)
                {
                    // A new group is created already holding its first subgroup with a total of 1,
                    // keyed by the subgroup part but storing the full token.
                    group = new PrefetchGroupProgress() {Token = groupId};
                    group.SubGroupProgress.Add(subGroupId, new PrefetchSubgroupProgress() { TotalTasks = 1,Token = token});
                    PrefetchProgressGroups.Add(groupId, group);
                }
                else
                {
                    PrefetchSubgroupProgress subGroup;
                    group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                    if (subGroup == null)
                    {
                        subGroup = new PrefetchSubgroupProgress() { TotalTasks = 1, Token = token };
                        group.SubGroupProgress.Add(subGroupId, subGroup);
                    }
                    else
                    {
                        subGroup.TotalTasks++;
                    }

                }
            }
        }

        /// <summary>
        /// Updates only subgroups that already have a total; counts for unknown tokens are dropped.
        /// The same pattern holds for the failed, cancelled and purged counters below.
        /// </summary>
        internal void IncrementPrefetchCompletedCount(string token)
        {
            if (string.IsNullOrWhiteSpace(token) || CancellationTokenTracker.DefaultTokenPrefetch.Equals(token)) { return; }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId == null || subGroupId == null) { return; }
            lock (prefetchProgressLock)
            {
                PrefetchGroupProgress group;
                PrefetchProgressGroups.TryGetValue(groupId, out group);
                if (group != null)
                {
                    PrefetchSubgroupProgress subGroup;
                    group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                    if (subGroup != null)
                    {
                        subGroup.CompletedTasks++;
                        // Checking under the lock is fine because Monitor locks are re-entrant and
                        // CheckAndReportProgress takes the same lock again.
                        this.CheckAndReportProgress(token);
                    }
                }
            }
        }

        internal void IncrementPrefetchFailedCount(string token)
        {
            if (string.IsNullOrWhiteSpace(token) || CancellationTokenTracker.DefaultTokenPrefetch.Equals(token)) { return; }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId == null || subGroupId == null) { return; }
            lock (prefetchProgressLock)
            {
                PrefetchGroupProgress group;
                PrefetchProgressGroups.TryGetValue(groupId, out group);
                if (group != null)
                {
                    PrefetchSubgroupProgress subGroup;
                    group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                    if (subGroup != null)
                    {
                        // Reached from ExecuteQueryServiceTask whenever a download yields no
                        // result.
                        subGroup.FailedTasks++;
                        this.CheckAndReportProgress(token);
                    }
                }
            }
        }

        internal void IncrementPrefetchCancelledCount(string token)
        {
            if (string.IsNullOrWhiteSpace(token) || CancellationTokenTracker.DefaultTokenPrefetch.Equals(token)) { return; }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId == null || subGroupId == null) { return; }
            lock (prefetchProgressLock)
            {
                PrefetchGroupProgress group;
                PrefetchProgressGroups.TryGetValue(groupId, out group);
                if (group != null)
                {
                    PrefetchSubgroupProgress subGroup;
                    group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                    if (subGroup != null)
                    {
                        // Updates the cancelled counter under the same rules as the other
                        // counters, then checks for completion.
                        subGroup.CancelledTasks++;
                        this.CheckAndReportProgress(token);
                    }
                }
            }
        }

        internal void IncrementPrefetchPurgedCount(string token)
        {
            if (string.IsNullOrWhiteSpace(token) || CancellationTokenTracker.DefaultTokenPrefetch.Equals(token)) { return; }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId == null || subGroupId == null) { return; }
            lock (prefetchProgressLock)
            {
                PrefetchGroupProgress group;
                PrefetchProgressGroups.TryGetValue(groupId, out group);
                if (group != null)
                {
                    PrefetchSubgroupProgress subGroup;
                    group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                    if (subGroup != null)
                    {
                        // Reached from ListMaxCapacityReached for each idle task removed to make
                        // room.
                        subGroup.PurgedTasks++;
                        this.CheckAndReportProgress(token);
                    }
                }
            }
        }

        /// <summary>
        /// Re-parses the token and raises the completion event each time a counter update leaves
        /// the subgroup reporting AllTasksExecuted; the event is raised while the progress lock is
        /// held.
        /// </summary>
        private void CheckAndReportProgress(string token)
        {
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId != null && subGroupId != null)
            {
                lock (prefetchProgressLock)
                {
                    PrefetchGroupProgress group;
                    PrefetchProgressGroups.TryGetValue(groupId, out group);
                    if (group != null)
                    {
                        PrefetchSubgroupProgress subGroup;
                        group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                        if (subGroup != null &&  subGroup.AllTasksExecuted())
                        {
                            RaisePrefetchProgressEvent(token);
                        }
                    }
                }
            }
        }

        static private void RaisePrefetchProgressEvent(string token)
        {
            // The full group:subgroup token travels in the event's Message, so listeners can tell
            // which subgroup finished.
            Process.RaisePlatformUIEvent("prefetch_operation_completed", new PlatformUIEvent() { Message = token});
        }

        /// <summary>
        /// "checkout" removes the whole group with all its subgroups, while "checkout:page2"
        /// removes only that subgroup and keeps the group entry even if it becomes empty.
        /// </summary>
        internal void ResetPrefetchProgressCount(string token)
        {
            if (string.IsNullOrWhiteSpace(token)) { return; }
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            if (groupId != null)
            {
                lock (prefetchProgressLock)
                {
                    PrefetchGroupProgress group;
                    PrefetchProgressGroups.TryGetValue(groupId, out group);
                    if (group != null)
                    {
                        if (subGroupId != null)
                        {
                            PrefetchSubgroupProgress subGroup;
                            group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                            if (subGroup != null) { group.SubGroupProgress.Remove(subGroupId); }
                        }
                        else
                        {
                            PrefetchProgressGroups.Remove(groupId);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Drops every group; used when all prefetch operations are cancelled.
        /// </summary>
        internal void ResetPrefetchProgressCount()
        {
            lock (prefetchProgressLock)
            {
                PrefetchProgressGroups.Clear();
            }
        }

        /// <summary>Gets total and completed prefetch count.</summary>
        /// <param name="token">Prefetch token. Can be null</param>
        /// <returns>List of subGroupProgress, if subGroup if found. Else, the returns subGorups in prefetch group token.
        /// If token cannot parse to groupid, an emtpy list.</returns>
        internal List<PrefetchSubgroupProgress> GetPrefetchProgress(string token)
        {
            string groupId, subGroupId;
            ParseToken(token, out groupId, out subGroupId);
            // A null, blank or unparsable token gives an empty list, because ParseToken leaves
            // groupId null.
            var progressReport= new List<PrefetchSubgroupProgress>();
            if (groupId != null)
            {
                lock (prefetchProgressLock)
                {
                    PrefetchGroupProgress group;
                    PrefetchProgressGroups.TryGetValue(groupId, out group);
                    if (group != null)
                    {
                        if (subGroupId != null)
                        {
                            PrefetchSubgroupProgress subGroup;
                            group.SubGroupProgress.TryGetValue(subGroupId, out subGroup);
                            if (subGroup != null) { progressReport.Add(subGroup); }
                        }
                        else
                        {
                            progressReport.AddRange(group.SubGroupProgress.Values);
                        }
                    }

                    // Reset prefetch count if progress is reported and all subgroups are executed.
                    if (progressReport.Count > 0 && string.IsNullOrWhiteSpace(subGroupId))
                    {
                        // Asking for a whole group also clears it once every returned subgroup
                        // reports all tasks executed. The caller still receives the subgroup
                        // objects, but later counter updates for those tokens are ignored until a
                        // new total is recorded.
                        var allTasksExecuted = true;
                        foreach (var subgroup in progressReport)
                        {
                            if (!subgroup.AllTasksExecuted())
                            {
                                allTasksExecuted = false;
                                break;
                            }
                        }
                        if (allTasksExecuted) { ResetPrefetchProgressCount(token); }
                    }
                }

            }
            return progressReport;
        }
        /// <summary>
        /// Splits on ':' and keeps only the first two parts: "a:b:c" yields group "a" and subgroup
        /// "b", and "a" yields group "a" with a null subgroup. Blank input leaves both values null.
        /// </summary>
        public
        void ParseToken(string token, out string groupid, out string subgroupId)
        {
            groupid =subgroupId = null;
            if (string.IsNullOrWhiteSpace(token))
            {
                return;
            }
            
            var idstrings = token.Split(':');
         
            if (idstrings.Length > 0) { groupid = idstrings[0]; }
            if (idstrings.Length > 1) { subgroupId = idstrings[1]; }
        }
        #endregion

        /// <summary>
        /// Event handler for network status change events. Modifies network availability, and suspends or resumes query service tasks as appropriate.
        /// </summary>
        internal void OnNetworkStatusChange(Object sender, NetworkNotificationEventArgs e)
        {
            // The timer is updated first; when the network is gone, CanExecutePrefetchOperations
            // fails, so the pending timer is only cancelled.
            this.UpdatePrefetchTimer(true);
            // Availability is read from NetworkManager.Instance rather than the event arguments,
            // and sets or resets the online gate that suspended requests wait on.
            if (NetworkManager.Instance.IsNetworkAvailable)
            {
                this.ResumeQueryServiceTasks();
            }
            else
            {
                this.SuspendQueryServiceTasks();
            }
        }

        #region Network Awareness Helpers


        /// <summary>
        /// Only Conservative and Standard have configured concurrency; any other suggestion returns
        /// 0, which blocks prefetching in CanExecutePrefetchOperations.
        /// </summary>
        private static int GetConcurrentPrefetchCount()
        {
            int count = 0;
            NetworkCostSuggestion costSuggestion = NetworkManager.Instance.NetworkCostSuggestion;

            if (costSuggestion == NetworkCostSuggestion.Conservative)
            {
                count = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.ConservativeSetting.NumberOfConcurrentPrefetches;
            }
            else if (costSuggestion == NetworkCostSuggestion.Standard)
            {
                count = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.StandardSetting.NumberOfConcurrentPrefetches;
            }
            return count;
        }


        /// <summary>
        /// Any other suggestion returns 0, which blocks prefetching under that check as soon as
        /// even one user fetch is active.
        /// </summary>
        private static int GetMaxConcurrentFetchesToAllowPrefetch()
        {
            int count = 0;
            NetworkCostSuggestion costSuggestion = NetworkManager.Instance.NetworkCostSuggestion;

            if (costSuggestion == NetworkCostSuggestion.Conservative)
            {
                count = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.ConservativeSetting.NumberOfMaxConcurrentFetchesToAllowPrefetch;
            }
            else if (costSuggestion == NetworkCostSuggestion.Standard)
            {
                count = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.StandardSetting.NumberOfMaxConcurrentFetchesToAllowPrefetch;
            }
            return count;
        }

        /// <summary>
        /// Each of the three known cost suggestions reads its own configured interval; any other
        /// suggestion falls back to 25 milliseconds.
        /// </summary>
        private static int GetPrefetchIntervalInMilliseconds()
        {
            int interval = 25;
            NetworkCostSuggestion costSuggestion = NetworkManager.Instance.NetworkCostSuggestion;

            if (costSuggestion == NetworkCostSuggestion.HighCost)
            {
                interval = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.HighCostSetting.PrefetchIntervalInMilliseconds;
            }
            else if (costSuggestion == NetworkCostSuggestion.Conservative)
            {
                interval = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.ConservativeSetting.PrefetchIntervalInMilliseconds;
            }
            else if (costSuggestion == NetworkCostSuggestion.Standard)
            {
                interval = Platform.Configuration.ConfigurationManager.Manifest.Prefetching.StandardSetting.PrefetchIntervalInMilliseconds;
            }
            return interval;
        }

        #endregion


        /// <summary>
        /// Disposes only the two gates; the handle from a request's cancellation token is not owned
        /// here.
        /// </summary>
        public void Dispose()
        {
            this.onlineGate.Dispose();
            this.navigationGate.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Storage;
using Windows.System.Threading;
using Windows.UI.Core;
using System.Windows;
using Microsoft.Telemetry;
using Newtonsoft.Json;
using Platform;
using Platform.Configuration;
using Platform.DataServices;
using Platform.Diagnostics;
using Platform.Instrumentation;
using Platform.Networking;
using Platform.Notifications;
using Platform.Utilities;
using Microsoft.Phone.Shell;

using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;

namespace Platform
{
    /// <summary>
    /// This defines all platform related services.
    /// </summary>
    public sealed class Process
    {
        #region Class Members
        /// <summary>
        /// Lazy builds the single instance on the first read of Instance, and only once even when
        /// several threads read it at the same time.
        /// </summary>
        static readonly Lazy<Process> instance = new Lazy<Process>(() => new Process());
        /// <summary>
        /// List of event handlers should be populated and cleared on UI thread only.
        /// </summary>
        private static Dictionary<string, PlatformUIEventHandler> eventHandlers = new Dictionary<string, PlatformUIEventHandler>();
        private static object classLock = new object();
        private const string primaryLanguageOverrideOnResume = "Platform_PrimaryLanguageOverrideOnResume";
        /// <summary>
        /// Default HealthPing Mode value is true
        /// </summary>
        private static bool healthPingEnabled = true;
        private const int dnsCacheRefreshThresholdMinutes = 15;
        private static DateTime lastSuspendedTime;
        private const string dirtyShutdownCount = "Platform_DirtyShutdownCount";
        private const string flushCaches = "Platform_FlushCaches";
        private ThreadPoolTimer checkpointTimer = null;
        private bool isMCA = false;
        private bool isSuspending = false;
        private const int recoverModeTriggerCount = 2;
        private const int MaxLogSizePerFile = 2048000;
        private Task configInitTask;
        private string startParams;
        /// <summary>
        /// Logger for this class.
        /// </summary>
        private static LogCategory classLogger = new LogCategory(typeof(Process));
        #endregion

        #region Lifecycle
        private Process() { }
        
        /// <summary>
        /// The isolated storage listener instance.
        /// </summary>
        internal IsolatedStorageLogListener isolatedStorageLogListener;
        public void StartLogging()
        {
            IsolatedStorageLogListener listener = isolatedStorageLogListener;
        }

        /// <summary>
        /// Enables the health ping.
        /// </summary>
        public static void EnableHealthPing()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:EnableHealthPing");
            healthPingEnabled = true;
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:EnableHealthPing");
        }

        /// <summary>
        /// Disables the health ping.
        /// </summary>
        public static void DisableHealthPing()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:DisableHealthPing");
            healthPingEnabled = false;
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:DisableHealthPing");
        }

        /// <summary>
        /// Tells if the health ping is enabled.
        /// </summary>
        internal static bool IsHealthPingEnabled()
        {
            return healthPingEnabled;
        }

        /// <summary>
        /// Updates the global proxy of the network provider.
        /// </summary>
        public static void UpdateGlobalProxy()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:UpdateGlobalProxy");
            Platform.Networking.NetworkProvider.UpdateGlobalProxy();
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:UpdateGlobalProxy");
        }

        /// <summary>
        /// Let the process initialize itself and boot up platform.
        /// </summary>
        public IAsyncAction OnInitialize()
        {
            // Check if FRE is performed.
            this.freDone = IsolatedStorageSettings.ApplicationSettings.Contains("FREDone");

            // The body runs on a thread-pool thread through Task.Run, so nothing inside may touch
            // UI objects directly. freDone is read before this, synchronously, so FREDone is valid
            // as soon as OnInitialize returns.
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run((cancellationToken) => Task.Run(async () =>
            {
                // Initialize loggers
                if (Process.IsProd())
                {
                    Platform.Diagnostics.LoggerHelpers.EnableLogging(false);
                }
                else
                {
                    Platform.Diagnostics.LoggerHelpers.EnableLogging(true);
                }

                // Get the dirty shutdown count
                int existingShutdownCount = Process.GetDirtyShutdownCount();
                bool dirtyShutdownDetected = false;
                HealthReporter teleReporter = new HealthReporter();

                // A positive count means the previous session never reached the hidden-state
                // reset. It is logged as a crash, and the queued report is sent only after
                // configuration has loaded.
                if (existingShutdownCount > 0)
                {
                    // The app crashed & restarted
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    FlightRecorder.LogCrash(Microsoft.Telemetry.LogLevel.Critical, Microsoft.Telemetry.RuntimeEnvironment.Windows, string.Format("Initialize: DirtyShutdownCount={0}", existingShutdownCount), null);
                    dirtyShutdownDetected = true;
                }

                // The || short-circuits. When a flush is signalled, the version check is skipped,
                // so the version-change marker and IsVersionUpdated are not set on this start.
                if (IsFlushCachesSignalled() || DeleteCachesDueToVersionChange())
                {
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    await CacheManager.DestroyRootCacheFolder();
                }

                // With a count of 1 the crash is only logged; a count of 2 or more also wipes the
                // caches. If a version change wiped them just above, the folder is destroyed a
                // second time.
                if (existingShutdownCount >= recoverModeTriggerCount)
                {
                    // 2 consecutive dirty shutdowns detected.
                    // Destroy the data caches so the user can potentially recover.
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    await CacheManager.DestroyRootCacheFolder();

                    // Stays true until the next OnSuspend clears it.
                    Process.IsRecoverMode = true;

                    // Reset shutdown count to allow one cache destroy per session
                    Process.ResetDirtyShutdownCount();
                }
                
                // Initialize language variables.
                Utilities.Globalization.SetUiLanguage();

                classLogger.Write(DiagnosticLogLevel.Verbose, "s:CacheManagerInitialization-Process");

                // This runs after any destroy above, so the cache manager starts from the emptied
                // root folder.
                await CacheManager.Instance.Initialize();

                classLogger.Write(DiagnosticLogLevel.Verbose, "e:CacheManagerInitialization-Process");

                // Initialize configuration manager; Need to loadConfig before user navigated out of splash page
                classLogger.Write(DiagnosticLogLevel.Verbose, "s:ConfigManagerInitialization-Process");

                // The task is kept in a field so OnSuspend can wait for it. A suspend that arrives
                // before this line finds null and skips its cache work.
                this.configInitTask = ConfigurationManager.Instance.LoadAsync();

                classLogger.Write(DiagnosticLogLevel.Verbose, "e:ConfigManagerInitialization-Process");
                await this.configInitTask;
                
                // Store the current app version
                IsolatedStorageSettings.ApplicationSettings["currentAppVersion"] = Platform.DataUtilities.GetAppVersionString();

                // Send the telemetry report that we enqueued 
                // ReSharper disable once ExceptionNotDocumentedOptional
                if (dirtyShutdownDetected) await teleReporter.SendReport();

                // Clear caches
                // ReSharper disable once ExceptionNotDocumentedOptional
                CacheManager.Instance.ExecuteMaintenanceTask();

                // Initialize caches after detecting a version change so that we dont run over in-place clear.
                Task.Run(() => { CacheManager.Instance.InitializeCaches(); });

                QueryServiceController.Instance.OnActivate();
                
                StartPostActivateWork();

                teleReporter.SaveConfigValuesForLater();

                // isMCA is read only after configuration has loaded. Until then
                // StartCheckpointTimer does nothing, so an OnActivate before this point starts no
                // timer. A missing key means false.
                isMCA = ConfigurationManager.Custom.GetDictionary("PLM").GetBool("IsMCA", false);

                this.StartCheckpointTimer();
                classLogger.Write(DiagnosticLogLevel.Verbose, "e:ProcessOnInitilization");
            }));
        }

        /// <summary>
        /// Activates the platform.
        /// </summary>
        public void OnActivate()
        {
            classLogger.Write(DiagnosticLogLevel.Info, "Beginning platform activation.");
            // Clearing the flag lets periodic checkpoints write caches again.
            isSuspending = false;
            this.StartCheckpointTimer();
            classLogger.Write(DiagnosticLogLevel.Info, "Finished platform activation.");
        }

        /// <summary>
        /// Reloads the manifests after a configuration update.
        /// </summary>
        public void ApplyPendingConfigurationUpdate()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "ApplyPendingConfigurationUpdate");
            DataServiceManager.Instance.LoadManifest();
            CacheManager.Instance.ReloadManifest();
            classLogger.Write(DiagnosticLogLevel.Verbose, "ApplyPendingConfigurationUpdate");
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the singleton instance of the PlatformProcess.
        /// </summary>
        public static Process Instance
        {
            get { return instance.Value; }
        }

        #endregion


        #region PlatformEventHandlers

        /// <summary>
        /// Save the UI dispatcher. This will be used for posting events from threads whose UI dispatcher were not available.
        /// </summary>
        public static void SetUIDispatcher()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:SetUIDispatcher");
            UIDispatcher = CoreWindow.GetForCurrentThread().Dispatcher;
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:SetUIDispatcher");
        }

        /// <summary>
        /// UI dispatcher for ui update.
        /// </summary>
        internal static CoreDispatcher UIDispatcher { get; set; }

        /// <summary>
        /// Register an event handler for a PlatformUIEvent
        /// </summary>
        /// <param name="eventName">Event Name</param>
        /// <param name="handler">Event Handler</param>
        public static void RegisterPlatformUIEventHandler(string eventName, PlatformUIEventHandler handler)
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:RegisterPlatformUIEventHandler");
            lock (classLock)
            {
                // The indexer replaces any handler already registered for the name, so each event
                // name has at most one handler.
                eventHandlers[eventName] = handler;
            }
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:RegisterPlatformUIEventHandler");
        }

        /// <summary>
        /// Raise a PlatformUIEvent
        /// </summary>
        /// <param name="eventName">Event Name</param>
        /// <param name="uiEventValue">Event Value</param>
        public static void RaisePlatformUIEvent(string eventName, PlatformUIEvent uiEventValue)
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:RaisePlatformUIEvent");
            PlatformUIEventHandler eventHandler = null;
            lock (classLock)
            {
                // Only the lookup is under the lock. The handler is invoked later, outside it, so
                // a handler may register other handlers without blocking. A name with no handler
                // is silently ignored.
                eventHandlers.TryGetValue(eventName, out eventHandler);
            }

            if (eventHandler != null)
            {
                // BeginInvoke queues the call on the UI dispatcher and returns at once, so the
                // event is raised asynchronously from any thread.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(eventHandler, eventName, uiEventValue);
            }
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:RaisePlatformUIEvent");
        }
        #endregion

        public static bool IsRecoverMode { get; internal set; }

        public static bool IsVersionUpdated { get; internal set; }
        private bool freDone;

        /// <summary>
        /// Tells if the FRE is already completed in this process loading.
        /// </summary>
        public bool FREDone
        {
            get { return freDone; }
        }

        /// <summary>
        /// Get the app version string including app.version number and build number
        /// </summary>
        /// <returns>app version number in string format</returns>
        public string GetAppVersionString()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:GetAppVersionString");
            string appVersion = Platform.DataUtilities.GetAppVersionString();
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:GetAppVersionString");
            return appVersion;
        }

        /// <summary>
        /// Check if the app got updated to a newer version
        /// </summary>
        /// <returns>true if the application got updated</returns>
        public bool IsVersionUpdate()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:IsVersionUpdate");
            Version storedVersion, latestVersion;
            object storedAppVersion = null;
            string currentAppVersion = null;
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue("currentAppVersion", out storedAppVersion))
            {
                currentAppVersion = storedAppVersion as string;
                if( currentAppVersion != null && Version.TryParse(currentAppVersion, out storedVersion) && Version.TryParse(Platform.DataUtilities.GetAppVersionString(), out latestVersion) )
                {
                    return storedVersion.CompareTo(latestVersion) < 0;
                }
            }
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:IsVersionUpdate");
            return false;
        }

        /// <summary>
        /// Compare the app version inside ApplicationSettings with the current app version
        /// if different, update it and delete all the caches.
        /// </summary>
        /// <returns></returns>
        private bool DeleteCachesDueToVersionChange()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:DeleteCachesDueToVersionChange");

            // The shown code never removes the marker, so after the first version-change wipe,
            // later upgrades do not wipe caches through this path.
            if (IsVersionUpdate() && ! IsolatedStorageSettings.ApplicationSettings.Contains("CachesDeletedDueToVersionChange"))
            {
                IsolatedStorageSettings.ApplicationSettings["CachesDeletedDueToVersionChange"] = 1;
                IsVersionUpdated = true;
                return true;
            }

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:DeleteCachesDueToVersionChange");

            return false;
        }


        /// <summary>
        /// Exits the application.
        /// </summary>
        public static void ExitApplication()
        {
            CoreApplication.Exit();
        }

        /// <summary>
        /// Work that should be scheduled shortly after ProcessActivate.
        /// </summary>
        public void StartPostActivateWork()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:StartPostActivateWork");

            Task.Run(async () =>
            {
                classLogger.Write(DiagnosticLogLevel.Info, "Beginning post process activation work.");
                // Run the work after a 5 second delay on a background thread
                await Task.Delay(5000);

                await NotificationManager.Instance.Initialize();
                await VersionManager.Instance.RunVersionUpdateCheck();
                await Platform.Configuration.ConfigurationManager.Instance.DownloadServerFilesAsync();
                classLogger.Write(DiagnosticLogLevel.Info, "Finished post process activation work.");
            });

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:StartPostActivateWork");
        }



        /// <summary>
        /// Average Network speed.
        /// </summary>
        public int AvgNetworkSpeedInKbps
        {
            get
            {
                return 0;
            }
        }


        public static TimeSpan SuspendedLength { get; private set; }

        /// <summary>
        /// Send the health reports.
        /// </summary>
        /// <param name="sendPingReport"></param>
        public async void SendReports(bool sendPingReport)
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:SendReports");

            await Task.Delay(0);

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:SendReports");
        }

        private void StartCheckpointTimer()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:StartCheckpointTimer");

            if (isMCA)
            {
                // Cancelling the old timer first stops repeated activate and resume calls from
                // leaving several timers running.
                this.StopCheckpointTimer();
                var plm = ConfigurationManager.Custom.GetDictionary("PLM");
                // When the PLM dictionary has no value, the interval defaults to 60000 ms, which
                // is one minute.
                this.checkpointTimer = ThreadPoolTimer.CreatePeriodicTimer(TimerElapsedCallback, TimeSpan.FromMilliseconds(plm.GetInt32("CheckpointIntervalInMilliseconds", 60000)));
            }

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:StartCheckpointTimer");
        }

        private void StopCheckpointTimer()
        {
            if(isMCA && this.checkpointTimer != null)
            {
                this.checkpointTimer.Cancel();
            }
        }

        private async void TimerElapsedCallback(ThreadPoolTimer timer)
        {

            if (isMCA)
            {
                // Checks isMCA again because the timer may still fire once after cancellation.
                await OnCheckpointAsync();
            }
        }

        /// <summary>
        /// Is debug mode?
        /// </summary>
        /// <returns>true if debug is on, false otherwise</returns>
        public static bool IsDebug()
        {
            return false;
        }

        /// <summary>
        /// Is production mode?
        /// </summary>
        /// <returns>true if the production mode is on, false otherwise</returns>
        public static bool IsProd()
        {
            return true;
        }

        /// <summary>
        /// Collect garbage. Might suspend the app for some while.
        /// </summary>
        public static void Collect()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:Collect");
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:Collect");
        }

        /// <summary>
        /// Reads the dirty shutdown count and returns the current value
        /// </summary>
        /// <returns>DirtyShutdownCount</returns>
        private static int GetDirtyShutdownCount()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:GetDirtyShutdownCount");
            int existingShutdownCount = 0;
            object count;

            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(Process.dirtyShutdownCount, out count))
            {
                // A direct cast; it throws if the stored value is not a boxed int.
                existingShutdownCount = (int)count;
            }
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:GetDirtyShutdownCount");
            return existingShutdownCount;
        }

        /// <summary>
        /// Increments the dirty shutdown count and stores in the iso-storage
        /// </summary>
        private static void IncrementDirtyShutdownCount()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:IncrementDirtyShutdownCount");

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:IncrementDirtyShutdownCount");
        }

        /// <summary>
        /// Resets the dirty shutdown count to 0 and stores in the iso-storage
        /// </summary>
        private static void ResetDirtyShutdownCount()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:ResetDirtyShutdownCount");
            try
            {
                // Save failures are swallowed, so the persisted count may stay at its old value
                // while startup continues.
                IsolatedStorageSettings.ApplicationSettings[Process.dirtyShutdownCount] = 0;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
            catch (System.Exception)
            {
            }
            classLogger.Write(DiagnosticLogLevel.Verbose, "e:ResetDirtyShutdownCount");
        }

        /// <summary>
        /// Signal the app to flush caches (destroy caches) and shutdown
        /// </summary>
        public static void SignalFlushCachesAndShutdown()
        {
        }

        /// <summary>
        /// Checks if flush caches and shutdown signal has arrived and handles it appropriately
        /// </summary>
        /// <returns>true if flush caches signal is set & also deletes the caches, else false</returns>
        private static bool IsFlushCachesSignalled()
        {
            return false;
        }

        public void OnResume()
        {
            Platform.Networking.NetworkManager.Instance.UpdateNetworkStatus();
            UpdateGlobalProxy();
            if (isSuspending)
            {
                // Measured only when a suspend came before this resume. Otherwise SuspendedLength
                // keeps its previous value.
                SuspendedLength = DateTime.Now - lastSuspendedTime;
            }

            isSuspending = false;
            QueryServiceController.Instance.OnResume();

            this.StartCheckpointTimer();
            CacheManager.Instance.OnResume();

            // A one-shot 10-second timer. Its calls are not awaited, so failures in them are not
            // observed here.
            ThreadPoolTimer checkUpdateTimer = ThreadPoolTimer.CreateTimer((worthless) =>
            {
                VersionManager.Instance.RunVersionUpdateCheck();
                ConfigurationManager.Instance.LoadUpdatedConfigAndNotify(false);
            }, TimeSpan.FromSeconds(10));
        }

        public void OnSuspend()
        {
            // The first suspend marks first-run experience as done and persists it, so the next
            // OnInitialize sees it.
            if (!this.freDone)
            {
                this.freDone = true;
                IsolatedStorageSettings.ApplicationSettings["FREDone"] = true;
            }

            isSuspending = true;
            lastSuspendedTime = DateTime.Now;
            Task suspendTask = Task.Run(async () =>
            {
                if (this.configInitTask != null)     // Since OnSuspend can be executed even before activation.
                {
                    await this.configInitTask;
                    QueryServiceController.Instance.OnSuspend();
                    CacheManager.Instance.OnCheckpoint();
                }
            });
            // Recover mode lasts only until the first suspend of the session.
            IsRecoverMode = false;
            // Blocks until configuration load and the suspend work finish, since the app may be
            // terminated after OnSuspend returns. Logging stops last so the suspend work can still
            // log.
            suspendTask.Wait();
            Platform.Diagnostics.LoggerHelpers.StopLogging();
        }

        public IAsyncAction OnCheckpointAsync()
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run((cancellationToken) => Task.Run(() => OnCheckpoint()));
        }

        private void OnCheckpoint()
        {
            classLogger.Write(DiagnosticLogLevel.Verbose, "s:OnCheckpointAsync");

            // Skipped while suspending because OnSuspend already runs its own cache checkpoint.
            if (!isSuspending)
            {
                CacheManager.Instance.OnCheckpoint();
            }

            classLogger.Write(DiagnosticLogLevel.Verbose, "e:OnCheckpointAsync");
        }
        public void OnBeforeNavigate()
        {
            QueryServiceController.Instance.BeforeNavigate();
        }

        public void OnAfterNavigate()
        {
            QueryServiceController.Instance.AfterNavigate();
        }

        public void SaveCrashInfo(AggregateException exp)
        {
        }

        public void AddNavigation(string newPage)
        {
        }

        public void OnVisibilityChange(bool hidden)
        {
            // Becoming hidden resets the count and becoming visible increments it. A session that
            // ends without being hidden therefore leaves a raised count for the next OnInitialize.
            if (hidden)
            {
                Process.ResetDirtyShutdownCount();
            }
            else
            {
                Process.IncrementDirtyShutdownCount();
            }
        }

        /// <summary>
        /// Callbacks from the version manager so DAL can cleanup its memory and disk buffers
        /// </summary>
        /// <param name="versionString">old versions which need to be cleared</param>
        /// <returns></returns>
        public IAsyncAction ClearDataForVersionsBefore(string versionString)
        {
            // The version string is passed to the cache manager unchanged.
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run(
                async (cancellationToken) =>
                {
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    await CacheManager.Instance.ClearCacheDataForVersionsBefore(versionString);
                });
        }
    }
}

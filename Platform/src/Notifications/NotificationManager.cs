namespace Platform.Notifications
{
    using System;
    using System.IO.IsolatedStorage;
    using System.Threading.Tasks;
    using Microsoft.Phone.Notification;
    using Microsoft.Phone.Shell;
    using Microsoft.Telemetry;
    using Newtonsoft.Json;
    using Platform.Diagnostics;
    using Platform.Utilities;
    using Platform.Configuration;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;

    /// <summary>
    /// Notification manager for toast notifications.
    /// </summary>
    public sealed class NotificationManager
    {
        /// <summary>
        /// Lazy uses its default thread-safe mode, so only one instance is ever built even if
        /// Instance is first read on several threads.
        /// </summary>
        private static readonly Lazy<NotificationManager> SingleInstance = new Lazy<NotificationManager>(() => new NotificationManager());
        private static readonly LogCategory ClassLogger = new LogCategory(typeof(NotificationManager));
        private const string ToastNotificationsEnabledPropertyName = "ToastNotificationsEnabled";
        /// <summary>
        /// The channel name comes from the manifest, so every run and every call looks up the same
        /// channel.
        /// </summary>
        public static readonly string PushNotificationChannelName = ConfigurationManager.Manifest.BingAppId;

        /// <summary>
        /// Binary semaphore, one holder at a time. Enable and disable both take it and release it
        /// in finally, so channel setup, registration and removal never overlap.
        /// </summary>
        private readonly Semaphore synchronizationObject = new Semaphore(1, 1);
        private HttpNotificationChannel pushNotificationChannel;
        private NotificationConfiguration notificationConfiguration;

        public event NotificationReceivedDelegate NotificationReceived;

        private class NotificationConfiguration
        {
            public bool EnableToastNotifications { get; set; }
            public string SIAppName { get; set; }
            public string Version { get; set; }
        }

        #region Constructor

        private NotificationManager()
        {
            ClassLogger.Write(DiagnosticLogLevel.Verbose, "NotificationManager Constructor Called");
        }


        public static NotificationManager Instance
        {
            get
            {
                return NotificationManager.SingleInstance.Value;
            }
        }

        internal async Task<bool> Initialize()
        {
            // With no stored key, Initialize returns false and never touches the channel or the
            // service.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(ToastNotificationsEnabledPropertyName))
            {
                // The stored value must be a bool; EnableNotifications and
                // DisableToastNotifications only ever write bools under this key.
                var enabled = (bool)IsolatedStorageSettings.ApplicationSettings[ToastNotificationsEnabledPropertyName];
                if (enabled)
                {
                    return await this.EnableNotifications();
                }
            }

            return false;
        }

        /// <summary>
        /// Enables notifications for the given app
        /// </summary>
        /// <returns><value>true</value> on success, <value>false</value> on failure.</returns>
        public async Task<bool> EnableNotifications()
        {
            this.synchronizationObject.WaitOne();
            try
            {
                // Set flag in storage to indicate that the app should not clear toast notifications
                // when the app is launched.
                IsolatedStorageSettings.ApplicationSettings[ToastNotificationsEnabledPropertyName] = true;

                // get the configuration needed for setting up
                this.notificationConfiguration = this.GetConfiguration();
                // The stored preference has already been set to true here, so Initialize will try
                // again on the next start even when configuration turns toast off.
                if (this.notificationConfiguration == null || !this.notificationConfiguration.EnableToastNotifications)
                {
                    ClassLogger.Write(DiagnosticLogLevel.Info, "configuration has disabled toast notifications");
                    return false;
                }

                bool success = this.InitPushChannel();
                if (!success)
                {
                    ClassLogger.Write(DiagnosticLogLevel.Error, "Unable to initialize the http push channel.");
                    // This path skips registration, so no channel URI is sent to the service.
                    return false;
                }

                return await this.CreateOrRefreshRegistration();
            }
            catch (Exception e)
            {
                ClassLogger.WriteInfoDelegate(() => e.ToString());
                FlightRecorder.LogException(LogLevel.Error, e);

                return false;
            }
            finally
            {
                this.synchronizationObject.Release();
            }
        }

        /// <summary>
        /// Disable notifications for the given app
        /// </summary>
        /// <returns></returns>
        public Windows.Foundation.IAsyncOperation<bool> DisableToastNotifications()
        {
            return AsyncInfo.Run<bool>(
                async (cancellationToken) =>
                {
                    this.synchronizationObject.WaitOne();
                    try
                    {
                        if (pushNotificationChannel != null)
                        {
                            this.pushNotificationChannel.UnbindToShellToast();
                        }

                        // Save, delete the settings

                        IsolatedStorageSettings.ApplicationSettings[ToastNotificationsEnabledPropertyName] = false;

                        // Uses the configuration loaded by the last EnableNotifications call, or loads it now.
                        if (this.notificationConfiguration == null)
                        {
                            this.notificationConfiguration = this.GetConfiguration();
                        }

                        INotificationServiceProvider serviceProvider = NotificationServiceProvider.CreateNotificationServiceProvider(
                            this.notificationConfiguration.Version,
                            this.notificationConfiguration.SIAppName,
                            Globalization.GetCurrentMarket());

                        // Removing the remote registration is best effort. Any exception from it
                        // still leaves through finally, after the semaphore is released.
                        if (serviceProvider != null)
                        {
                            // best-effort.  Ignore failures
                            await serviceProvider.DeleteExistingRegistration();
                        }

                        return true;
                    }
                    finally
                    {
                        this.synchronizationObject.Release();
                    }
                });
        }

        private NotificationConfiguration GetConfiguration()
        {
            NotificationConfiguration config = null;

            DictionaryConfigurationItem item = ConfigurationManager.Custom.GetDictionary("ToastNotifications");

            config = new NotificationConfiguration
            {
                EnableToastNotifications = item.GetBool("ToastEnabled"),
                SIAppName = item.GetString("SIAppName"),
            };

            // Version is read only when toast is enabled, so it stays null in a configuration that
            // has toast off.
            if (config.EnableToastNotifications)
            {
                ClassLogger.Write(DiagnosticLogLevel.Verbose, "toast is enabled");
                config.Version = item.GetString("Version");
            }
            else
            {
                ClassLogger.Write(DiagnosticLogLevel.Info, "toast is disabled by config");
            }

            return config;
        }

        /// <summary>
        /// Gets or refreshes the http channel.  May wait up to 10 seconds for refresh.
        /// </summary>
        /// <returns>The result of whether the http push channel is now initialized.</returns>
        private bool InitPushChannel()
        {
            // http://msdn.microsoft.com/en-us/library/ff941099(v=vs.105).aspx

            // For server-to-app communication via raw notifications, this channel must be 
            // opened each time the app runs so the app can retrieve the new channel URI.
            if (this.pushNotificationChannel == null)
            {
                // A channel opened in an earlier run is found by name and reused; a new one is
                // created and opened only when none exists.
                this.pushNotificationChannel =
                    HttpNotificationChannel.Find(PushNotificationChannelName);
                if (this.pushNotificationChannel == null)
                {
                    this.pushNotificationChannel = new HttpNotificationChannel(
                        PushNotificationChannelName);
                    this.pushNotificationChannel.Open();
                }

                // Register for the notification events.
                this.pushNotificationChannel.ShellToastNotificationReceived += this.PushNotificationReceived;
            }

            // With this app (as of 3/2014 or so), the raw notification is no longer used.  We only send toast.
            if (this.pushNotificationChannel != null)
            {
                // Binding only when unbound keeps repeated enables from binding the same channel
                // twice.
                if (!this.pushNotificationChannel.IsShellToastBound)
                {
                    this.pushNotificationChannel.BindToShellToast();
                }

                // Wait for ChannelUri to populate.  We don't ship the app to the store with it populated,
                //  so we have to do it now.  There is an event we can register, but it wasn't long and
                //  I didn't want another thread to worry about so I sleep
                WaitForPushNotificationChannelUri();
            }

            // Success means an open channel that already has a URI. A URI that arrives after the
            // wait counts as not initialized for this call.
            return this.pushNotificationChannel != null && this.pushNotificationChannel.ChannelUri != null;
        }

        /// <summary>
        /// Waits for the notification channel URI.  May take up to 10 seconds.
        /// </summary>
        private void WaitForPushNotificationChannelUri()
        {
            TimeSpan maxWaitTime = TimeSpan.FromSeconds(10);
            var start = DateTime.Now;

            // Polls once a second and never throws. The check follows each sleep, so the loop
            // stops after the first sleep that pushes elapsed time past 10 seconds, roughly 11
            // sleeps at most. The caller decides success by checking ChannelUri again.
            while (pushNotificationChannel.ChannelUri == null)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                if (DateTime.Now - start > maxWaitTime)
                {
                    // Well, we waited.  Dunno.
                    break;
                }
            }
        }

        /// <summary>
        /// Creates the notification service registration.
        /// </summary>
        private async Task<bool> CreateOrRefreshRegistration()
        {
            INotificationServiceProvider serviceProvider = NotificationServiceProvider.CreateNotificationServiceProvider(
                this.notificationConfiguration.Version,
                this.notificationConfiguration.SIAppName,
                Globalization.GetCurrentMarket());
            // The service gets the channel URI as a string. This runs only after InitPushChannel
            // has confirmed that ChannelUri is not null.
            return await serviceProvider.RegisterOrRefresh(this.pushNotificationChannel.ChannelUri.ToString());
        }

        private void PushNotificationReceived(object sender, NotificationEventArgs args)
        {
            ClassLogger.Write(DiagnosticLogLevel.Info, "Received toast notification");

            try
            {
                // Text1, Text2 and Param are the standard toast fields. If one is absent, the
                // lookup throws and the catch below logs it, so no listener is called.
                var title = args.Collection["wp:Text1"];
                var message = args.Collection["wp:Text2"];
                var payload = args.Collection["wp:Param"];

                // When nothing is subscribed, the toast is logged and then dropped.
                if (NotificationReceived != null)
                {
                    NotificationReceived(title, message, payload);
                }
            }
            catch (Exception e)
            {
                ClassLogger.WriteInfoDelegate(() => e.ToString());
                FlightRecorder.LogException(LogLevel.Info, e);
            }
        }

        #endregion Event Handlers
    }
}

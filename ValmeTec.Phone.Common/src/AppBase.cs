/*
 * Base application class that connects platform services to the phone app lifecycle. The
 * constructor starts logging, builds the root frame and applies the resource language. Launching
 * and tombstoned activation then initialize platform services and instrumentation, while a
 * preserved activation only resumes them. Deactivated and Closing log the session and suspend
 * services, and Closing also stops and uploads instrumentation. Instrumentation is held in
 * ApplicationService behind a write-once static property. Navigation failures and unhandled
 * exceptions are logged with the current impression and saved as crash info, and setting changes
 * and a platform version-update event become instrumentation events and a store prompt.
 */
namespace ValmeTec.Phone.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Navigation;
    using System.Windows.Media;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Microsoft.Phone.Tasks;
    using Microsoft.Xna.Framework.GamerServices;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Common.Utils;
    using ValmeTec.Phone.Common.ViewModels;
    using ValmeTec.Phone.Controls;
    using Platform;
    using Platform.Configuration;
    using Platform.Diagnostics;
    using Platform.Instrumentation;
    using Platform.Logging;


    public abstract partial class AppBase : Application
    {
        /// <summary>
        /// Set to Start on launch or tombstoned activation and to Resume when a preserved instance
        /// is reactivated; no other assignment appears in this class.
        /// </summary>
        public ApplicationStartMode StartMode;

        protected AppBase(string resourceLanguage, string resourceFlowDirection)
        {
            // StartLogging runs before the first LogPerf call below.
            ServicesAccessor.Process.StartLogging();
            logger.LogPerf("App Launch");
            EtwLogger.RegisterProvider();
            EtwLogger.WriteStartEvent("App Launch");

            // Standard Silverlight initialization
            UnhandledException += Application_UnhandledException;

            // Phone-specific initialization
            this.InitializePhoneApplication();
            // Must follow InitializePhoneApplication, because InitializeLanguage sets Language and
            // FlowDirection on RootFrame, which is null until that call creates it.
            this.InitializeLanguage(resourceLanguage, resourceFlowDirection);

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {

                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

        }

        /// <summary>
        /// Handler for the show_version_update_UI platform event. It shows an Update/Cancel box
        /// with Update at index 0 and passes the event as async state so the callback can read its
        /// Message.
        /// </summary>
        private void showVersionUpdateUI(string eventName, PlatformUIEvent uiEventValue)
        {
            String caption = CommonResources.TitleAppUpdate;
            String message = CommonResources.MessageAppUpdate;
            String[] buttons = { CommonResources.LabelUpdate, CommonResources.LabelCancel };

            Guide.BeginShowMessageBox(caption, message, buttons, 0, MessageBoxIcon.None, new AsyncCallback(OnVersionUpdateUIAction), uiEventValue);
        }

        private void OnVersionUpdateUIAction(IAsyncResult result)
        {
            // EndShowMessageBox returns the chosen button index, or null when the box is dismissed
            // without a choice, so only Update (index 0) goes on.
            int? returnValue = Guide.EndShowMessageBox(result);
            if (returnValue == 0)
            {
                bool isAppStoreWebUrlUsed = false;
                // An Update choice opens anything only when the AppStoreUpateViaUrl setting is on,
                // and that setting defaults to off.
                bool isAppStoreWebUrlEnabled = ConfigurationManager.Custom.GetBool("AppStoreUpateViaUrl", false);
                if (isAppStoreWebUrlEnabled)
                {
                    if (result.AsyncState is PlatformUIEvent)
                    {
                        Uri uri = null;
                        PlatformUIEvent uiEventValue = (PlatformUIEvent)result.AsyncState;

                        // An absolute URI in Message opens in the web browser; any other text is
                        // used as the store content identifier for the app detail page.
                        if (Uri.TryCreate(uiEventValue.Message, UriKind.Absolute, out uri))
                        {
                            isAppStoreWebUrlUsed = true; 
                            WebBrowserTask wbt = new WebBrowserTask();
                            wbt.Uri = uri;
                            wbt.Show();
                        }
                        else
                        {
                            MarketplaceDetailTask _marketPlaceSearchTask = new MarketplaceDetailTask();
                            _marketPlaceSearchTask.ContentIdentifier = uiEventValue.Message;
                            _marketPlaceSearchTask.ContentType = MarketplaceContentType.Applications;
                            _marketPlaceSearchTask.Show();
                            isAppStoreWebUrlUsed = true;
                        }
                    }

                    // Both branches above set the flag, so this plain detail task runs only when
                    // the async state is not a PlatformUIEvent.
                    if (!isAppStoreWebUrlUsed)
                    {
                        MarketplaceDetailTask _marketPlaceSearchTask = new MarketplaceDetailTask();
                        _marketPlaceSearchTask.Show();
                    }
                }
            }
        }

        private void InitializePlatformServices()
        {
            // Blocks the calling thread until platform initialization finishes, so everything
            // below runs only after it completes.
            var initTask = ServicesAccessor.Process.OnInitialize().AsTask();
            initTask.Wait();

            // The setter keeps the first instance: if ApplicationService already holds one, this
            // resolved instance is dropped and Start is called on the existing one.
            InstrumentationService = ApplicationService.Container.Resolve<IInstrumentationService, PhoneApplicationFrame>(RootFrame);
            InstrumentationService.Start();

            // CEIP starts from the user's stored Privacy choice (the permission's default until one is
            // stored); OnSettingsChanged updates it when Privacy changes later.
            InstrumentationService.IsCeipEnabled = ApplicationService.Container.Resolve<AppPermissionSettings>().GetValueOrDefault(Permission.Privacy, PermissionMap.keyToInfoMap[Permission.Privacy].DefaultValue);

            // Cache size in bytes at start, paired with CacheSizeOnDeactivate logged in
            // DeactivatePlatformServices.
            int appCacheSizeOnActivate = Platform.DataServices.CacheService.CacheSizeInBytes;
            InstrumentationService.LogSysInfo("CacheSizeOnActivate", appCacheSizeOnActivate.ToString(), "Cache");

            InitializeToastNotifications();

            // Links the platform's version-update request to showVersionUpdateUI.
            Platform.Process.RegisterPlatformUIEventHandler("show_version_update_UI", this.showVersionUpdateUI);

            AppPermissionSettings appSettings = ApplicationService.Container.Resolve<AppPermissionSettings>();
            // From here on, each changed setting reaches OnSettingsChanged for logging and, for
            // Privacy, the CEIP switch.
            appSettings.SettingsChangedHandler += OnSettingsChanged;
        }

        private void DeactivatePlatformServices()
        {
            // Logged before OnSuspend, so the recorded size is taken before the platform suspends.
            int appCacheSizeOnDeactivate = Platform.DataServices.CacheService.CacheSizeInBytes;
            InstrumentationService.LogSysInfo("CacheSizeOnDeactivate", appCacheSizeOnDeactivate.ToString(), "Cache");

            ServicesAccessor.Process.OnSuspend();
        }

        private void ClosePlatformServices()
        {
            // Stops the service and then asks it to upload what it collected; only
            // Application_Closing calls this method.
            InstrumentationService.Stop();
            InstrumentationService.UploadNow();
        }

        /// <summary>
        /// Hooks the controls' instrumentation; implemented by the part of this class that ships
        /// with the controls, and left out (no call) where that part is absent.
        /// </summary>
        partial void InitializeControlsInstrumentation();

        #region Platform Events

        /// <summary>
        /// Runs on a fresh start. PerfCounter wraps the whole block, so platform initialization,
        /// instrumentation start and session-start logging are measured together.
        /// </summary>
        protected virtual void Application_Launching(object sender, LaunchingEventArgs e)
        {
            EtwLogger.WriteSqmEvent("App Launching");
            logger.LogPerf("App Launching");
            using (new PerfCounter(logger, "InitializePlatform"))
            {
                InitializePlatformServices();
                InitializeControlsInstrumentation();

                // Launching and Activated pass false; Deactivated and Closing pass true.
                ServicesAccessor.Process.OnVisibilityChange(false);
                StartMode = ApplicationStartMode.Start;
                InstrumentationService.LogSessionStart("Application launched", null);
                InstrumentationService.LogSysInfo("Screen Resolution", ResolutionHelper.CurrentResolution.ToString(),
                    "Screen Resolution");
            }
        }

        /// <summary>
        /// IsApplicationInstancePreserved is false after tombstoning, when the process and its
        /// static state were rebuilt, so services need full initialization; true means the instance
        /// stayed in memory and only resumes.
        /// </summary>
        protected virtual void Application_Activated(object sender, ActivatedEventArgs e)
        {
            EtwLogger.WriteSqmEvent("App Activated");
            ServicesAccessor.Process.OnVisibilityChange(false);

            if (!e.IsApplicationInstancePreserved)
            {
                InitializePlatformServices();
                InitializeControlsInstrumentation();
                
                StartMode = ApplicationStartMode.Start;
                InstrumentationService.LogSessionStart("Application resumed from tombstoned state", null);
            }
            else
            {
                ServicesAccessor.Process.OnResume();
                StartMode = ApplicationStartMode.Resume;

                InstrumentationService.LogSessionResume();
                // After a resume in the same instance, network state is refreshed through the
                // progress service.
                var pService = ApplicationService.Container.Resolve<IProgressService>();
                pService.UpdateNetworkState();
            }
        }

        /// <summary>
        /// Visibility and suspend logging come first, then the cache size and platform suspend; the
        /// ETW provider is unregistered last, after the final SQM event.
        /// </summary>
        protected virtual void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            ServicesAccessor.Process.OnVisibilityChange(true);
            InstrumentationService.LogSessionSuspend();
            DeactivatePlatformServices();
            EtwLogger.WriteSqmEvent("App Deactivated");
            EtwLogger.UnregisterProvider();
        }

        /// <summary>
        /// Same sequence as Deactivated, but it logs a session exit and also stops and uploads
        /// instrumentation before ETW is unregistered.
        /// </summary>
        protected virtual void Application_Closing(object sender, ClosingEventArgs e)
        {
            ServicesAccessor.Process.OnVisibilityChange(true);
            InstrumentationService.LogSessionExit("Application closing");
            DeactivatePlatformServices();
            ClosePlatformServices();
            EtwLogger.WriteSqmEvent("App Closing");
            EtwLogger.UnregisterProvider();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // With a debugger attached, the failure breaks and returns, so nothing is logged or
            // saved while debugging.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
                return;
            }

            //Log Exception
            if (null != e.Exception)
            {
                // Context, guid and current URI are attached only when there is a current
                // impression; otherwise LogCrash receives null parameters.
                ImpressionView currentImpression =
                    ApplicationService.Container.Resolve<Common.INavigationService>().GetCurrentImpression();
                Dictionary<string, string> parameters = null;
                if (currentImpression != null)
                {
                    parameters = new Dictionary<string,string>();
                    parameters.Add("impressionContext", currentImpression.Context);
                    parameters.Add("impressionGuid", currentImpression.Guid.ToString());
                    parameters.Add("uri", ApplicationService.Container.Resolve<INavigationService>().GetCurrentUri());
                }
                InstrumentationService.LogCrash(string.Format(CultureInfo.InvariantCulture, "{0} caused {1}", sender.ToString(), e.Exception.Message),
                    e.Exception, parameters);

                // Crash info is stored wrapped in an AggregateException, the same shape
                // Application_UnhandledException saves.
                ServicesAccessor.Process.SaveCrashInfo(new AggregateException(e.Exception));
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
                return;
            }

            // Holds an exception thrown while logging the crash, so it can be saved together with
            // the original.
            Exception logException = null;
            try
            {
                ImpressionView currentImpression =
                    ApplicationService.Container.Resolve<Common.INavigationService>().GetCurrentImpression();
                Dictionary<string, string> parameters = null;
                if (currentImpression != null)
                {
                    parameters = new Dictionary<string, string>();
                    parameters.Add("impressionContext", currentImpression.Context);
                    parameters.Add("impressionGuid", currentImpression.Guid.ToString());
                    parameters.Add("uri", ApplicationService.Container.Resolve<INavigationService>().GetCurrentUri());
                }

                InstrumentationService.LogCrash(string.Format(CultureInfo.InvariantCulture, "{0} caused {1}", sender.ToString(), e.ExceptionObject.Message), 
                    e.ExceptionObject, parameters);
            }
            catch (Exception ex)
            {
                logException = ex;
            }
            finally
            {
                // The finally block saves crash info even when the impression lookup or LogCrash
                // throws; in that case both exceptions go into the AggregateException.
                AggregateException exception = logException == null ?
                    new AggregateException(e.ExceptionObject) : new AggregateException(e.ExceptionObject, logException);

                ServicesAccessor.Process.SaveCrashInfo(exception);
            }
        }
        #endregion

        /// <summary>
        /// Static initializer that runs before the constructor body, so the container must resolve
        /// ILoggingService before the first AppBase is created, even before StartLogging has run.
        /// </summary>
        private static ILoggingService logger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(AppBase));
        public static PhoneApplicationFrame RootFrame { get; protected set; }


        /// <summary>
        /// Copy of the flow direction set by InitializeLanguage, readable without going through the
        /// frame.
        /// </summary>
        public static FlowDirection UIFlowDirection { get; private set; }

        /// <summary>
        /// Backed by ApplicationService.InstrumentationService. The setter writes only while that
        /// is null, so the first service assigned stays for the life of the process.
        /// </summary>
        private static IInstrumentationService InstrumentationService
        {
            get 
            { 
                return ApplicationService.InstrumentationService; 
            }
            set
            {
                if (ApplicationService.InstrumentationService != null)
                {
                    // Should not happen
                    return; 
                }
                ApplicationService.InstrumentationService = value;
            }
        }

        #region Phone application initialization

        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            // Prevents a second call from building another frame and subscribing the handlers
            // twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();

            // The splash screen stays until the first navigation completes; this handler then sets
            // RootVisual and removes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            //Add event handler for navigation failure
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Handle navigation resets
            RootFrame.Navigated += CheckForResetNavigation;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

            RootFrame.Loaded += RootFrame_Loaded;
        }

        private void RootFrame_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Reset cleaning

        // Handle reset requests for clearing the backstack

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // A Reset navigation only arms ClearBackStackAfterReset; the clearing happens on the
            // navigation that follows it.
            if (e.NavigationMode == NavigationMode.Reset)
            {
                RootFrame.Navigated += ClearBackStackAfterReset;
            }
        }

        /// <summary>
        /// One-shot handler that unsubscribes first, so it acts on a single navigation; if that
        /// navigation is Back or Forward, the back stack is kept.
        /// </summary>
        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
            {
                return;
            }
            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
            }
        }
        #endregion

        /// <summary>
        /// The key must parse as a Permission name and the new value must be a bool; otherwise an
        /// error is logged and nothing else happens. Example: TileService with true maps to Live
        /// Tiles and logs a Settings user action with state Enabled.
        /// </summary>
        public void OnSettingsChanged(object sender, EventArgs e)
        {
            SettingsChangedEventArgs args = e as SettingsChangedEventArgs;
            Permission settingsKey;
            if (!Enum.TryParse<Permission>(args.SettingKey, out settingsKey))
            {
                logger.LogError(string.Format("{0} is an unsupported settingKey", args.SettingKey));
                return;
            }

            if (!(args.NewValue is bool))
            {
                logger.LogError(string.Format("{0} is an unsupported NewValue datatype", args.NewValue.ToString()));
                return;
            }

            bool isEnabled = (bool)args.NewValue;

            // MapSettingsElement also applies the Privacy value to IsCeipEnabled; a null result
            // means the key has no log label, so no action is logged.
            string logValue = MapSettingsElement(settingsKey, isEnabled);
            if(null == logValue)
            {
                return; //Value not supported
            }

            string logState = isEnabled ? "Enabled" : "Disabled";
            var properties = new Dictionary<string, string> {
                { "newValue", logState },
                { "settingsKey", settingsKey.ToString() }
            };

            // The properties carry the state and the key, and the label and state are also passed
            // as separate arguments, with 0 as the last argument.
            InstrumentationService.LogUserActionWithAttributes(properties, "Settings", logValue, logState, 0);
        }

        /// <summary>
        /// Return a simple settings element string value based on setting.
        /// </summary>
        /// <param name="settingKey">The settings</param>
        /// <param name="isEnabled">New value for the setting</param>
        private string MapSettingsElement(Permission settingKey, bool isEnabled)
        {
            string logValue;
            switch (settingKey)
            {
                case Permission.NotificationService:
                    logValue = "News Alerts";
                    break;
                case Permission.TileService:
                    logValue = "Live Tiles";
                    break;
                case Permission.UpdateOnlyOnWiFi:
                    logValue = "Data Only On Wifi";
                    break;
                // Privacy is the only case with a side effect: it sets CEIP collection to the new
                // value, matching the stored setting read in InitializePlatformServices.
                case Permission.Privacy:
                    logValue = "CEIP";
                    InstrumentationService.IsCeipEnabled = isEnabled;
                    break;
                // Any other Permission value is logged as an error and yields null.
                default:
                    logValue = null;
                    logger.LogError(string.Format("{0} is an unsupported Setting in the Settings page", settingKey.ToString()));
                    break;
            }
            return logValue;
        }

        /// <summary>
        /// Attempt to set the flow direction content language
        /// </summary>
        /// <remarks>Called by the AppBase constructor.</remarks>
        public void InitializeLanguage(string resourceLanguage, string resourceFlowDirection)
        {
            // Any exception, such as a flow direction string that is not an exact FlowDirection
            // name ("RightToLeft" parses, "rtl" does not), breaks into an attached debugger and is
            // rethrown, so the AppBase constructor fails.
            try
            {
                // Set the font to match the display language defined by the
                // given resource language.
                RootFrame.Language = XmlLanguage.GetLanguage(resourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the given resource flow direction.
                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), resourceFlowDirection);
                RootFrame.FlowDirection = flow;
                UIFlowDirection = flow;
            }
            catch
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                throw;
            }
        }

        #region Toast Notification
        /// <summary>
        /// Created only when toasts are enabled in config and a navigation service resolves;
        /// otherwise it stays null and no toast handler is attached.
        /// </summary>
        private ToastNotificationHelper toastNotificationHelper;

        /// <summary>
        /// Uses config XML to determine if toast banners are enabled.
        /// If enabled, will set the theme ,icon, title, and navigation arguments 
        /// for the default toast notification banners.
        /// </summary>
        private void InitializeToastNotifications()
        {
            DictionaryConfigurationItem config = ConfigurationManager.Custom.GetDictionary("ToastNotifications");
            if (null != config)
            {
                if (config.GetBool("ToastEnabled"))
                {
                    // Defaults to the system accent and foreground colors; the app-specific pair
                    // replaces them only when both resources exist, so the two colors come from
                    // the same source.
                    Color backgroundColor = (Color)Application.Current.Resources["PhoneAccentColor"]; 
                    Color fontColor = (Color)Application.Current.Resources["PhoneForegroundColor"]; 
                    
                    if (Application.Current.Resources.Contains("Background1Color") && Application.Current.Resources.Contains("ApplicationTitleColor"))
                    {
                        backgroundColor = (Color)Application.Current.Resources["Background1Color"]; 
                        fontColor = (Color)Application.Current.Resources["ApplicationTitleColor"];
                    }
                    {
                        var navigation = ApplicationService.Container.Resolve<ValmeTec.Phone.Common.INavigationService>();
                        if (null != navigation)
                        {
                            // Tapping a toast runs the command, which navigates to the parameter's
                            // string form and passes "Navigation" as the second argument.
                            toastNotificationHelper = new ToastNotificationHelper(backgroundColor, fontColor,
                                new Uri("Assets/Logos/News_Notification.png", UriKind.RelativeOrAbsolute),
                                new RelayCommand((p) => { navigation.Navigate(p.ToString(), "Navigation"); }));
                            // A toast that comes while the app runs is shown in its banner.
                            Platform.Notifications.NotificationManager.Instance.NotificationReceived += toastNotificationHelper.Show;
                        }
                    }
                }
            }
        }
        #endregion
    }
}

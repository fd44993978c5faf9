/*
 * Base Windows Phone page that ties each page's navigation lifecycle to a resolved navigation
 * service, logs impressions, content views and app bar use, appends Refresh and Settings menu
 * items, manages pin/unpin buttons and keeps the page margin clear of the application bar. The
 * constructor resolves the service, builds the impression and hooks Loaded, orientation and hold
 * events. OnNavigatedTo registers the page as current, picks the initialize, resume or return call
 * from initType and the app start mode, then sets the system tray, extends the app bar and
 * subscribes to frame obscuring, which OnNavigatedFrom undoes. The shared isBeingResumed flag is
 * set once app bar handlers are attached, so later arrivals skip attaching them again. Subclasses
 * override the impression methods; the base versions log an error on every call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.Resources;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using ValmeTec.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Platform.Feedback;
using Platform.Instrumentation;
using Platform.Logging;
using static Platform.ServicesAccessor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace ValmeTec.Phone.Pages.Views
{
    public partial class CommonBasePage : PhoneApplicationPage, INavigationTarget
    {

        #region Class rules

        /// <summary>
        /// Logger shared by all instances; logNoOverride writes an error through it each time a
        /// base impression method runs.
        /// </summary>
        private static ILoggingService classLogger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(CommonBasePage));

        #endregion

        #region Constants

        /// <summary>
        /// Margin reserved for the application bar in default mode: the bottom in portrait and the
        /// bar's side in every landscape case.
        /// </summary>
        private const int AppBarDefaultModeMargin = 72;
        /// <summary>
        /// Bottom margin used only in portrait while the bar is minimized.
        /// </summary>
        private const int AppBarMinimizedModeMargin = 30;

        #endregion

        #region Instance rules

        private INavigationService navigationService;
        /// <summary>
        /// Moves from Pending to Initialized to ResumeInitialized and decides which lifecycle call
        /// OnNavigatedTo makes.
        /// </summary>
        private PageInitType initType;
        /// <summary>
        /// Built once in the constructor and handed to the navigation service on every arrival at
        /// the page.
        /// </summary>
        protected ImpressionView pageImpression;

        /// <summary>
        /// Previous orientation that OnOrientationChanged compares against to choose the rotate
        /// direction; starts as PortraitUp.
        /// </summary>
        private PageOrientation lastOrientation = PageOrientation.PortraitUp;

        /// <summary>
        /// Null here, so AppBarExtending works on the page's own ApplicationBar; a subclass
        /// returning a selector switches to wrapper instrumentation once the selector loads.
        /// </summary>
        public virtual ApplicationBarWrapperSelector AppBarSelector
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Defaults to true; when false, EnsureCorrectMargin always sets a zero margin.
        /// </summary>
        public static DependencyProperty EnsureMarginProperty = DependencyProperty.Register(
            "EnsureMargin", typeof(bool), typeof(CommonBasePage), new PropertyMetadata(true));

        public bool EnsureMargin
        {
            get
            {
                return (bool)GetValue(EnsureMarginProperty);
            }
            set
            {
                SetValue(EnsureMarginProperty, value);
            }
        }
        #endregion

        #region Instance variables
        /// <summary>
        /// Becomes true once app bar handlers are attached, so returning to the page skips
        /// AppBarExtending and does not subscribe the same handlers twice.
        /// </summary>
        private bool isBeingResumed = false;
        private string systemTrayText = string.Empty;
        private IFeedbackService feedbackService = ApplicationService.Container.Resolve<IFeedbackService>();
        private bool isFeedbackAppBar = false;
        /// <summary>
        /// Menu item positions that already carry the tap handler; AddGlobalMenuItems can run more
        /// than once, and this keeps each position from being subscribed again.
        /// </summary>
        private List<int> handledIndices = new List<int>();
        /// <summary>
        /// Set by a subclass to stop AddGlobalMenuItems from appending the Refresh item.
        /// </summary>
        protected bool refreshMenuItemOptout;
        /// <summary>
        /// Set by a subclass to stop AddGlobalMenuItems from appending the Settings item.
        /// </summary>
        protected bool settingsMenuItemOptout;

        #endregion

        #region Constructor, destructor, loaded
        public CommonBasePage()
        {
            InitializeComponent();

            this.navigationService = ApplicationService.Container.Resolve<INavigationService>();
            this.initType = PageInitType.Pending;

            // Created during construction, so the overridable impression methods run before a
            // subclass constructor body; the base versions read the navigation service's current
            // URI at this moment.
            pageImpression = new ImpressionView(GetImpressionType(), GetImpressionContext());

            // Adds the two control types to the static tilt list so their instances get the tilt
            // effect.
            TiltEffect.TiltableItems.Add(typeof(NewsItemControl));
            TiltEffect.TiltableItems.Add(typeof(PhoneAds));

            this.Loaded += CommonBasePage_Loaded;
            this.OrientationChanged += CommonBasePage_OnOrientationChanged;
            this.Hold += CommonBasePage_Hold;

            // Uses whatever bar state exists now; the margin is recomputed on orientation changes
            // and in AppBar_OnLoaded.
            EnsureCorrectMargin();
        }

        protected void CommonBasePage_Loaded(object sender, EventArgs e)
        {
            // Logs a content view on every Loaded with the overridable id and type; LogContentView
            // drops the "article" type.
            LogContentView(GetContentViewContentId(), contentType: GetContentViewType());
        }

        void CommonBasePage_OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            EnsureCorrectMargin();
        }

        void CommonBasePage_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The sender's ToString is logged as the action target.
            ApplicationService.InstrumentationService.LogUserAction(null, sender.ToString(), "Hold", UserExperience.Neutral);
        }

        #endregion

        #region Data context overrider

        /// <summary>
        /// Hook for subclasses to set up the DataContext; the base OnInitialize calls it.
        /// </summary>
        protected virtual void InitializeDataContext()
        { }

        #endregion

        #region INavigationTarget

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Records the navigation URI string before the lifecycle dispatch below.
            Process.AddNavigation(e.Uri.ToString());

            // Since we get here in every case, we set current navigation target always here
            this.navigationService.SetCurrent(this);
            this.navigationService.SetCurrentImpression(this.pageImpression);

            // The first arrival initializes. Later arrivals follow the app start mode: Return
            // calls OnReturn; Resume calls OnResume only once, moving to ResumeInitialized, and
            // later resumes call OnReturn; any other mode makes no call.
            if (this.initType == PageInitType.Pending)
            {
                this.navigationService.OnInitialize();
                this.initType = PageInitType.Initialized;
            }
            else
            {
                // Requires the running Application to be an AppBase; the cast gives null otherwise
                // and reading StartMode throws.
                ApplicationStartMode startMode = (Application.Current as AppBase).StartMode;
                if (startMode == ApplicationStartMode.Return)
                {
                    this.navigationService.OnReturn();
                }
                else if (startMode == ApplicationStartMode.Resume)
                {
                    if (this.initType == PageInitType.Initialized)
                    {
                        this.navigationService.OnResume();
                        this.initType = PageInitType.ResumeInitialized;
                    }
                    else
                    {
                        this.navigationService.OnReturn();
                    }
                }
            }

            // Later arrivals within the app are then treated as Return, not Resume.
            if (navigationService.IsFirstPage())
            {
                // When we reach the first page, reset start mode to Return.
                (Application.Current as AppBase).StartMode = ApplicationStartMode.Return;
            }

            // Tray visibility follows the orientation the page arrives in.
            this.HideSystemTray(this.Orientation);
            this.AppBarExtending();

            // Subscribe Obscured events
            PhoneApplicationFrame pFrame = AppBase.RootFrame;
            // Subscribed on each arrival and removed in OnNavigatedFrom, so the handlers are
            // attached only while this page is shown.
            pFrame.Obscured += OnObscured;
            pFrame.Unobscured += OnUnobscured;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Every departure suspends, whatever the destination.
            this.navigationService.OnSuspend();

            // Un-subscribe Obscured events
            PhoneApplicationFrame pFrame = AppBase.RootFrame;
            pFrame.Obscured -= OnObscured;
            pFrame.Unobscured -= OnUnobscured;
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            // Captured before the base call so the switch and logging use the new orientation.
            PageOrientation currentOrientation = e.Orientation;
            base.OnOrientationChanged(e);

            // Add a rotate page transition whenever orientation changes.
            var rotate = new RotateTransition();

            // Examples: PortraitUp after LandscapeRight rotates 90 counterclockwise, after
            // anything else 90 clockwise; LandscapeRight after PortraitUp is 90 clockwise,
            // otherwise 180 clockwise. Other orientations keep the transition's default mode.
            switch (currentOrientation)
            {
                case PageOrientation.PortraitUp:
                    rotate.Mode = lastOrientation == PageOrientation.LandscapeRight ? RotateTransitionMode.In90Counterclockwise : RotateTransitionMode.In90Clockwise;
                    break;
                case PageOrientation.LandscapeRight:
                    rotate.Mode = lastOrientation == PageOrientation.PortraitUp ? RotateTransitionMode.In90Clockwise : RotateTransitionMode.In180Clockwise;
                    break;
                case PageOrientation.LandscapeLeft:
                    rotate.Mode = lastOrientation == PageOrientation.PortraitUp ? RotateTransitionMode.In90Counterclockwise : RotateTransitionMode.In180Counterclockwise;
                    break;
            }

            // Stop the transition once it completes.
            ITransition transition = rotate.GetTransition(this);
            // The handler captures the transition so it can stop itself once the animation
            // completes.
            transition.Completed += delegate { transition.Stop(); };
            transition.Begin();

            // Stored after the transition starts, so the next change compares against this
            // orientation.
            lastOrientation = currentOrientation;

            ApplicationService.InstrumentationService.LogUserAction("Orientation", null, currentOrientation.ToString(),UserExperience.Neutral);

            // The margin is updated separately by the OrientationChanged handler hooked in the
            // constructor.
            HideSystemTray(currentOrientation);
        }

        /// <summary>
        /// All three landscape values hide the tray; every other orientation shows it.
        /// </summary>
        protected virtual void HideSystemTray(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    SystemTray.IsVisible = false;
                    break;
                default:
                    SystemTray.IsVisible = true;
                    break;
            }
        }

        /// <summary>
        /// The base version only runs InitializeDataContext; an override must call it or base to
        /// keep that setup.
        /// </summary>
        public virtual void OnInitialize()
        {
            this.InitializeDataContext();
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnReturn()
        {
        }

        public virtual void OnSuspend()
        {
        }

        public void OnConnected()
        {
        }

        public void OnDisconnected()
        {
        }

        #endregion INavigationTarget

        #region imperssion/logging
        public virtual string GetImpressionContext()
        {
            // The base context comes from the navigation service's current URI, and the call logs
            // a missing-override error.
            return GetImpressionContext(this.navigationService.GetCurrentUri());
        }

        /// <summary>
        /// Example: "/Views/Item.xaml?id=5&amp;tab=2" gives "id:5 tab:2"; a URI without '?', such
        /// as "/Views/Item.xaml", falls back to the impression type "Item"; a null URI gives null.
        /// </summary>
        private string GetImpressionContext(string currentUri)
        {
            logNoOverride("GetImpressionContext",currentUri);
            string context = null;
            // default context is either from query parameter on current uri or page type            
            if (currentUri != null)
            {
                int iQuestionMark = currentUri.IndexOf('?');
                if (iQuestionMark < 0) return GetImpressionType(currentUri);

                // Takes everything after the first '?'; a URI ending in '?' gives an empty
                // context.
                context = currentUri.Substring(iQuestionMark + 1, currentUri.Length - iQuestionMark - 1);
                context = context.Replace('&', ' ').Replace('=', ':');
            }           

            return context;
        }

        public virtual string GetImpressionType()
        {
            return GetImpressionType(this.navigationService.GetCurrentUri());
        }

        private string GetImpressionType(string currentUri)
        {
            logNoOverride("GetImpressionType",currentUri);
            // Last path segment without its extension, such as "Item" from "/Views/Item.xaml";
            // null passes through as null.
            string contentId = Path.GetFileNameWithoutExtension(currentUri);
            return contentId;
        }

        public virtual string GetContentViewType()
        {
            logNoOverride("GetContentViewType",navigationService.GetCurrentUri());
            // Defaults to the impression type, so the base version logs two missing-override
            // errors.
            return GetImpressionType();
        }

        public virtual string GetContentViewContentId()
        {
            logNoOverride("GetContentViewContentId", navigationService.GetCurrentUri());
            // The computed context is run back through the private URI overload, so it is parsed a
            // second time as if it were a URI.
            return GetImpressionContext(GetImpressionContext());
        }

        /// <summary>
        /// A non-null contentType is added under the ContentType key, either in a new dictionary or
        /// in the caller's. Dictionary.Add throws if the caller's dictionary already has that key.
        /// With a null contentType the attributes are passed on unchanged.
        /// </summary>
        public void LogContentView(string contentId, Dictionary<string, string> attributes = null, string contentType = null)
        {
            if (contentType != null)
            {
                // we don't want to log content view for article as the InstrumentationService is logging content views when the article has fully loaded.
                if (contentType.Equals("article", StringComparison.InvariantCultureIgnoreCase)) return;
                
                if (null == attributes)
                {
                    var dict = new Dictionary<string, string>();
                    dict.Add(AttributesForContentView.ContentType.ToString(),contentType);
                    attributes = dict;
                }
                else
                {
                    attributes.Add(AttributesForContentView.ContentType.ToString(), contentType);
                }
            }
            ApplicationService.InstrumentationService.LogContentView(contentId, attributes);
        }

        private void logNoOverride(string functionName,string currentUri)
        {
            // Produces, for example, "GetImpressionType was not overriden in /Views/Item.xaml".
            string message = String.Format("{0} was not overriden in {1}", functionName, currentUri);
            classLogger.LogError(message);
        }
        #endregion

        #region AppBar instrumentation
        /// <summary>
        /// Hooks the menu open/close state and every click; the casts require all buttons to be
        /// ApplicationBarIconButton and all menu items ApplicationBarMenuItem, or they throw.
        /// </summary>
        private void AppBarInstrumentation(IApplicationBar applicationBar)
        {
            applicationBar.StateChanged += ApplicationBar_StateChanged;
            foreach (var button in applicationBar.Buttons)
            {
                ((ApplicationBarIconButton)button).Click += appBarButton_Click;
            }

            foreach (var menuitem in applicationBar.MenuItems)
            {
                ((ApplicationBarMenuItem)menuitem).Click += appBarMenuItem_Click;
            }
        }

        /// <summary>
        /// Wrapper bars get state and tap logging, but only before the flag marks the page as
        /// already instrumented.
        /// </summary>
        private void AppBarWrapperInstrumentation(ApplicationBarWrapper appBar)
        {
            // If the page is being resumed, we don't wish to log.
            if (!isBeingResumed)
            {
                appBar.StateChanged += ApplicationBar_StateChanged;
                appBar.Tapped += appBarWrapper_Tapped;
            }
        }

        void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            // "Opened" when the ellipsis menu is shown, "Closed" otherwise.
            string desctiption = e.IsMenuVisible ? "Opened" : "Closed";
            ApplicationService.InstrumentationService.LogUserAction("AppBar", "Ellipsis", desctiption,UserExperience.Neutral);
        }

        void appBarMenuItem_Click(object sender, EventArgs e)
        {
            ApplicationService.InstrumentationService.LogUserAction("AppBar", "MenuItem", "Tap",UserExperience.Neutral);
        }

        void appBarButton_Click(object sender, EventArgs e)
        {
            ApplicationService.InstrumentationService.LogUserAction("AppBar", "Button", "Tap",UserExperience.Neutral);
        }

        /// <summary>
        /// Builds "PageName MenuItem Text" from the DataContext's type text:
        /// "App.ViewModels.HomeViewModel" has extension ".HomeViewModel", and Substring(1) gives
        /// "HomeViewModel". A null DataContext gives null; text without a dot leaves the page name
        /// empty.
        /// </summary>
        private string InstrumentationApplicationBarMenuItem(ApplicationBarMenuItem item)
        {
            if (DataContext == null)
            {
                return null;
            }

            var dataContextType = DataContext.ToString();
            string pageName = string.Empty;

            if (!string.IsNullOrWhiteSpace(dataContextType) && dataContextType.Contains('.'))
            {
                pageName = System.IO.Path.GetExtension(dataContextType).Substring(1);
            }

            return string.Format("{0} MenuItem {1}", pageName, item.Text);
        }

        /// <summary>
        /// Picks a kind from the sender's type; plain ApplicationBarMenuItem senders, wired in
        /// AddGlobalMenuItems, get the page-based text instead. Wrapper items whose Parent is a
        /// FrameworkElement are logged with parent, kind and text plus matching attributes; for all
        /// other senders attributes stay null.
        /// </summary>
        private void appBarWrapper_Tapped(object sender, EventArgs e)
        {
            string description = string.Empty;
            if (sender is ApplicationBarWrapperIconButton)
            {
                description = "Button";
            }
            else if (sender is ApplicationBarWrapperMenuItem)
            {
                description = "MenuItem";
            }
            else if (sender is ApplicationBarMenuItem)
            {
                description = InstrumentationApplicationBarMenuItem(sender as ApplicationBarMenuItem);
            }

            var item = sender as ApplicationBarWrapperItem;
            Dictionary<string, string> attributes = null;
            if (item != null && item.Parent is FrameworkElement)
            {
                string parent = (item.Parent as FrameworkElement).Name;

                // For example "MainBar Button Refresh".
                description = string.Format("{0} {1} {2}", parent, description, item.Text);

                attributes = new Dictionary<string, string>();
                attributes.Add("Text", item.Text);
                attributes.Add("Parent", parent);
            }
            ApplicationService.InstrumentationService.LogUserActionWithAttributes(attributes, "AppBar",
                description, "Tap", UserExperience.Neutral);
        }
        #endregion


        #region AppBar extending
        /// <summary>
        /// Iterates through appbar buttons/menuitems and extends them with
        /// "refresh"/"setting" menu buttons depending on whether they are already
        /// defined.
        /// 
        /// Toggle this feature on/off with the settingsMenuItemOptout
        /// </summary>
        private void AppBarExtending()
        {
            // If the page is being resumed, we don't wish to log.
            if (isBeingResumed)
            {
                return;
            }

            // With a selector, instrumentation waits for its Loaded event, which sets the flag.
            // Otherwise the page bar gets the global items and instrumentation and the flag is set
            // at once. With neither, the flag stays false and the next arrival tries again.
            if (AppBarSelector != null)
            {
                AppBarSelector.Loaded += AppBarSelectorOnLoaded;
            }
            else if (ApplicationBar != null)
            {
                AddGlobalMenuItems(this.ApplicationBar);
                AppBarInstrumentation(this.ApplicationBar);
                isBeingResumed = true;
            }
        }

        private void AppBarSelectorOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            foreach (ApplicationBarWrapper appBar in AppBarSelector.Items)
            {
                AppBarWrapperInstrumentation(appBar);
            }
            isBeingResumed = true;
        }

        /// <summary>
        /// Menu text is matched case-insensitively; an item labelled Feedback is never counted as
        /// Refresh or Settings. Every position gets the tap handler once, and the Refresh and
        /// Settings items are then appended only when absent and not opted out.
        /// </summary>
        private void AddGlobalMenuItems(IApplicationBar applicationBar)
        {
            if (applicationBar == null)
            {
                return;
            }

            var labelFeedback = CommonResources.LabelFeedback;
            var labelRefresh = CommonResources.LabelRefresh;
            var labelSettings = CommonResources.TitleSettings;

            bool refreshMenuItemFound = false;
            bool settingsMenuItemFound = false;

            for (var i = 0; i < applicationBar.MenuItems.Count; i++)
            {
                var text = ((ApplicationBarMenuItem)applicationBar.MenuItems[i]).Text;
                if (!text.Equals(labelFeedback, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (text.Equals(labelRefresh, StringComparison.InvariantCultureIgnoreCase))
                    {
                        refreshMenuItemFound = true;
                    }
                    else if (text.Equals(labelSettings, StringComparison.InvariantCultureIgnoreCase))
                    {
                        settingsMenuItemFound = true;
                    }
                }

                // Add Instrumentation
                if (!handledIndices.Contains(i))
                {
                    ((ApplicationBarMenuItem)applicationBar.MenuItems[i]).Click += this.appBarWrapper_Tapped;
                    // Recording the position keeps later passes from adding the same handler again
                    // at this index.
                    handledIndices.Add(i);
                }
            }

            // Each appended item runs its page method through a DelegateExecuteCommand.
            if (!isFeedbackAppBar && !refreshMenuItemOptout && !refreshMenuItemFound)
            {
                ApplicationBarWrapperMenuItem refreshMenuItem = new ApplicationBarWrapperMenuItem()
                {
                    Text = labelRefresh,
                    Command = new DelegateExecuteCommand(this.RefreshMenuItem_Click)
                };
                refreshMenuItem.AddToApplicationBar(applicationBar);
            }

            if (!isFeedbackAppBar && !settingsMenuItemOptout && !settingsMenuItemFound)
            {
                ApplicationBarWrapperMenuItem settingsMenuItem = new ApplicationBarWrapperMenuItem()
                {
                    Text = labelSettings,
                    Command = new DelegateExecuteCommand(this.SettingsMenuItem_Click)
                };
                settingsMenuItem.AddToApplicationBar(applicationBar);
            }

            // Resets the flag after each pass.
            isFeedbackAppBar = false;
        }

        private void FeedbackMenuItem_Click()
        {
            feedbackService.SubmitFeedback(this, this.ActualWidth, this.ActualHeight, (Application.Current.RootVisual as PhoneApplicationFrame).CurrentSource);
        }

        /// <summary>
        /// Refresh operation is performed as one of the following  :
        /// 1) Reload - if PageBase.State is not Uninitialized
        /// 2) PanelRefresh - for panel based pages
        /// </summary>
        public virtual void RefreshMenuItem_Click()
        {
            // First, check if we're in "Reload" mode.
            var dataContext = DataContext as PageBase;
            // Reload takes priority: a PageBase past Uninitialized reloads and nothing else runs.
            // Otherwise a panel is picked, and if none is found nothing happens.
            if (dataContext != null && dataContext.State != PageState.Uninitialized)
            {
                dataContext.PageReload();
                return;
            }

            // Second, check if we're in "PanelRefresh" mode.
            PanelBase selectedPanel = null; // a selected panel for panel based pages
            var panelCompositePage = DataContext as PanelCompositePage;
            // A SelectedPanelIndex of -1, meaning no selection, or one at or past Count is
            // skipped, so indexing stays in range.
            if (null != panelCompositePage && panelCompositePage.Panels != null && panelCompositePage.SelectedPanelIndex >= 0 && panelCompositePage.SelectedPanelIndex < panelCompositePage.Panels.Count)
            {
                selectedPanel = panelCompositePage.Panels[panelCompositePage.SelectedPanelIndex] as PanelBase;
            }

            // If the DataContext is also a PanelPage, its Panel replaces any panel chosen above.
            var panelPage = DataContext as PanelPage;
            if (null != panelPage)
            {
                selectedPanel = panelPage.Panel as PanelBase;
            }

            if (null != selectedPanel)
            {
                selectedPanel.PanelRefresh();
            }
        }

        private void SettingsMenuItem_Click()
        {
            // Navigates to the shared settings URL, passing "Navigation" as the second argument.
            this.navigationService.Navigate(ValmeTec.Phone.Common.Utils.UrlUtils.SettingsPageUrl, "Navigation");
        }

        /// <summary>
        /// Runs the global menu items on the page bar and on each wrapper's bar. The margin is
        /// recomputed last, once the bars' visibility and mode are known.
        /// </summary>
        public void AppBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            AddGlobalMenuItems(ApplicationBar);
            
            if (AppBarSelector != null)
            {
                foreach (ApplicationBarWrapper appBar in AppBarSelector.Items)
                {
                    AddGlobalMenuItems(appBar.ApplicationBar);
                }
            }

            EnsureCorrectMargin();
        }

        protected virtual string getAbsoluteUri()
        {            
            return this.navigationService.GetCurrentUri();
        }
        #endregion

        #region Metro-pinning

        /// <summary>
        /// Should manage whether the menu item for pin/unpin should be active and what NavigateUrl to add the icon to pin/unpin.
        /// </summary>
        public void EnablePinning(IApplicationBar appBar, ITileManager pinning)
        {
            // Deferred through the dispatcher. Each run removes existing pin/unpin buttons, then
            // looks for a live tile whose NavigationUri matches pinning.QueryString, ignoring
            // case. It adds Pin when there is no tile and Unpin when there is one. Each command
            // changes the tile, calls EnablePinning again to swap the button, then fires the
            // matching hook.
            this.Dispatcher.BeginInvoke(delegate
                {
                    // remove pin/unpin buttons if should not be present - Application bar can be re-initialized when on the same page - resolve bug 5751450
                    RemovePinButtonsIfPresent(appBar);

                    ShellTile tile =
                        ShellTile.ActiveTiles.FirstOrDefault(
                            x =>
                            string.Compare(x.NavigationUri.ToString(), pinning.QueryString.ToString(),
                                           StringComparison.OrdinalIgnoreCase) == 0);

                    if (tile == null)
                    {
                        ApplicationBarWrapperIconButton pinToStart = new ApplicationBarWrapperIconButton()
                            {
                                Text = CommonResources.LabelPin,
                                IconUri = new Uri("/Assets/AppBar/appbar.pintostart.png", UriKind.Relative),
                                Command = new DelegateExecuteCommand(() =>
                                    {
                                        pinning.PinPage();
                                        EnablePinning(appBar, pinning);
                                        OnPinned();
                                    }),
                                HideWhenDisabled = true
                            };

                        pinToStart.AddToApplicationBar(appBar);
                    }
                    else
                    {
                        ApplicationBarWrapperIconButton unpinFromStart = new ApplicationBarWrapperIconButton()
                        {
                            Text = CommonResources.LabelUnpin,
                            IconUri = new Uri("/Assets/AppBar/appbar.unpinfromstart.png", UriKind.Relative),
                            Command = new DelegateExecuteCommand(() =>
                                {
                                    pinning.UnpinPage();
                                    EnablePinning(appBar, pinning);
                                    OnUnpinned();
                                }),
                            HideWhenDisabled = true
                        };

                        unpinFromStart.AddToApplicationBar(appBar);
                    }
                });
        }

        /// <summary>
        /// A button is removed only when both its icon path and its label match a pin or unpin
        /// pair. Example: with buttons [Pin, Unpin, Search], removing index 0 shifts Unpin down,
        /// and --i makes the loop check index 0 again.
        /// </summary>
        private void RemovePinButtonsIfPresent(IApplicationBar appBar)
        {
            for (int i = 0; i < appBar.Buttons.Count; ++i)
            {
                // The cast requires every button to implement IApplicationBarIconButton.
                IApplicationBarIconButton btn = (IApplicationBarIconButton)appBar.Buttons[i];
                if ((string.Compare(btn.IconUri.ToString(), "/Assets/AppBar/appbar.pintostart.png", StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(btn.Text, CommonResources.LabelPin, StringComparison.OrdinalIgnoreCase) == 0) ||
                    (string.Compare(btn.IconUri.ToString(), "/Assets/AppBar/appbar.unpinfromstart.png", StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(btn.Text, CommonResources.LabelUnpin, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    appBar.Buttons.RemoveAt(i);
                    --i;
                }
            }
        }
        
        /// <summary>
        /// Hook run after PinPage and after the button swap has been scheduled.
        /// </summary>
        protected virtual void OnPinned()
        { }

        /// <summary>
        /// Hook run after UnpinPage and after the button swap has been scheduled.
        /// </summary>
        protected virtual void OnUnpinned()
        { }
        #endregion

        /// <summary>
        /// With no bar, a hidden bar or EnsureMargin off, the margin is zero. Thickness order is
        /// left, top, right, bottom; for example, LandscapeRight in left-to-right flow gives a left
        /// margin of 72. Orientations not listed, such as PortraitDown, leave the margin unchanged.
        /// </summary>
        private void EnsureCorrectMargin()
        {
            if (null == this.ApplicationBar || !this.ApplicationBar.IsVisible || !EnsureMargin)
            {
                this.Margin = new Thickness(0);
                return;
            }

            var isRightDirection = AppBase.RootFrame.FlowDirection == FlowDirection.RightToLeft;
            // In portrait the bar sits at the bottom: 30 when minimized, else 72. In landscape it
            // takes 72 on the side the bar is on, with the side flipped for right-to-left flow.
            // LandscapeLeft shares the Landscape case.
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitUp)
            {
                var margin = ApplicationBar.Mode == ApplicationBarMode.Minimized ? AppBarMinimizedModeMargin : AppBarDefaultModeMargin;
                this.Margin = new Thickness(0, 0, 0, margin);
            }
            else if (Orientation == PageOrientation.Landscape || Orientation == PageOrientation.LandscapeLeft)
            {
                this.Margin = isRightDirection ? new Thickness(AppBarDefaultModeMargin, 0, 0, 0) : new Thickness(0, 0, AppBarDefaultModeMargin, 0);
            }
            else if (Orientation == PageOrientation.LandscapeRight)
            {
                this.Margin = isRightDirection ? new Thickness(0, 0, AppBarDefaultModeMargin, 0) : new Thickness(AppBarDefaultModeMargin, 0, 0, 0);
            }
        }

        /// <summary>
        /// The app header text is removed while the frame is obscured and restored on Unobscured,
        /// through the resolved progress service.
        /// </summary>
        public void OnObscured(object sender, ObscuredEventArgs e)
        {
            ApplicationService.Container.Resolve<IProgressService>().RemoveAppHeaderText();
        }

        public void OnUnobscured(object sender, EventArgs e)
        {
            ApplicationService.Container.Resolve<IProgressService>().ResumeAppHeaderText();
        }
    }
}

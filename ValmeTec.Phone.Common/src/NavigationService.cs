/*
 * Wraps the root application frame for page navigation and forwards lifecycle and connectivity
 * events to the current navigation target and its page's view model. SetCurrent records the
 * target, takes the page's DataContext as child when it is a navigation target, and caches the
 * frame's Source as the current URI. Each On* handler calls current first and then child, and the
 * lifecycle ones then log through the instrumentation service. Network changes are marshalled to
 * the dispatcher before targets are notified, and they also log the network type again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using Platform.Networking;
using Microsoft.Phone.Net.NetworkInformation;

namespace ValmeTec.Phone.Common
{
    public sealed class NavigationService : INavigationService, INavigationTarget
    {
        /// <summary>
        /// Cached on the first call to getApplicationFrame and null until a member that needs the
        /// frame runs.
        /// </summary>
        PhoneApplicationFrame applicationFrame = null;

        // Use Func to break variable initialize/reference cycle.
        Func<PhoneApplicationFrame> getApplicationFrame = null;

        INavigationTarget current;  // Can be page or UserControl.

        INavigationTarget child;    // Only one.

        string currentUri;

        Platform.Instrumentation.ImpressionView currentImpression;

        public NavigationService()
        {
            getApplicationFrame =
                 () =>
                 {
                     // Reads Application.Current.RootVisual on the first call, so the frame must
                     // exist by then; once cached it is not read again.
                     return applicationFrame ??
                         (applicationFrame = (PhoneApplicationFrame)System.Windows.Application.Current.RootVisual);
                 };

            // Logs the network type at construction, so the instrumentation service must already
            // be usable when this service is created.
            InstrumentNetworkType();

            // Connectivity events feed OnConnectivityChange, which forwards to current and child.
            NetworkManager.NetworkStatusChanged += OnConnectivityChange;
        }

        public void Navigate(string target, string context = "Navigation")
        {
            // target must be a relative URI string, and setting Source starts the navigation; the
            // user action is logged with context, which defaults to "Navigation".
            getApplicationFrame().Source = new Uri(target, UriKind.Relative);
            ApplicationService.InstrumentationService.LogUserAction(context);

            Platform.ServicesAccessor.Process.AddNavigation(target.ToString());
        }

        public bool IsFirstPage()
        {
            // True when the back stack is empty, meaning this is the first page.
            return !getApplicationFrame().CanGoBack;
        }

        public void GoBack()
        {
            // Checked before queuing; GoBack itself is deferred to the frame's dispatcher, so it
            // runs after the current call returns.
            if (getApplicationFrame().CanGoBack)
            {
                getApplicationFrame().Dispatcher.BeginInvoke(() =>
                {
                    getApplicationFrame().GoBack();
                });
            }
        }

        public void RemoveBackEntry()
        {
            getApplicationFrame().RemoveBackEntry();
        }

        public void SetCurrent(INavigationTarget target)
        {
            current = target;

            // child changes only when target is a page with a DataContext. Otherwise the previous
            // child stays, and a DataContext that is not a navigation target sets child to null.
            var page = target as PhoneApplicationPage;

            if (page != null && page.DataContext != null)
            {
                child = page.DataContext as INavigationTarget;
            }

            // The URI cached here is what GetCurrentUri returns until the next SetCurrent.
            currentUri = getApplicationFrame().Source.ToString();
        }

        public string GetCurrentUri()
        {
            // Used before any page is set and before a root visual exists: the application
            // object's string form stands as the URI.
            if (currentUri == null && System.Windows.Application.Current.RootVisual == null)
            {
                currentUri = System.Windows.Application.Current.ToString();
            }

            return currentUri;
        }

        public void SetCurrentImpression(Platform.Instrumentation.ImpressionView impression)
        {
            this.currentImpression = impression;
        }

        public Platform.Instrumentation.ImpressionView GetCurrentImpression()
        {
            return this.currentImpression;
        }

        public INavigationTarget GetCurrent()
        {
            return current;
        }

        public void OnInitialize()
        {
            // current is initialised first and then passed to SetCurrent again, which refreshes
            // child from its DataContext before child is initialised.
            if (current != null)
            {
                current.OnInitialize();
                SetCurrent(current);
            }

            if (child != null)
            {
                child.OnInitialize();
            }

            // Logs the stored impression as "Tap", even when no target is set.
            ApplicationService.InstrumentationService.LogImpression(this.currentImpression, "Tap");
        }

        public void OnReturn()
        {
            if (current != null)
            {
                current.OnReturn();
            }

            if (child != null)
            {
                child.OnReturn();
            }

            // Returning to a page logs the impression as "Back".
            ApplicationService.InstrumentationService.LogImpression(this.currentImpression, "Back");
        }

        public void OnResume()
        {
            if (current != null)
            {
                current.OnResume();
            }

            if (child != null)
            {
                child.OnResume();
            }

            // Resume uses the same "Back" label as OnReturn.
            ApplicationService.InstrumentationService.LogImpression(this.currentImpression, "Back");
        }

        public void OnSuspend()
        {
            if (current != null)
            {
                current.OnSuspend();
            }

            if (child != null)
            {
                child.OnSuspend();
            }

            // Suspend logs an impression exit instead of a new impression.
            ApplicationService.InstrumentationService.LogImpressionExit();
        }

        /// <summary>
        /// The connectivity handlers notify the targets without logging anything.
        /// </summary>
        public void OnConnected()
        {
            if (current != null)
            {
                current.OnConnected();
            }

            if (child != null)
            {
                child.OnConnected();
            }
        }

        public void OnDisconnected()
        {
            if (current != null)
            {
                current.OnDisconnected();
            }

            if (child != null)
            {
                child.OnDisconnected();
            }
        }

        public void OnConnectivityChange(object sender, NetworkNotificationEventArgs e)
        {
            // Targets are notified on the UI dispatcher, while InstrumentNetworkType below runs at
            // once on the raising thread, before the queued handler.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                OnConnectivityChange(e);
            });

            InstrumentNetworkType();
        }

        private void OnConnectivityChange(NetworkNotificationEventArgs e)
        {
            // A null event argument is ignored.
            if (e == null)
            {
                return;
            }

            switch (e.NotificationType)
            {
                case NetworkNotificationType.InterfaceConnected:
                    // Interface events are forwarded only when overall availability agrees: a
                    // connected interface with no network available, or a disconnect while a
                    // network remains, is ignored, and so are other notification types.
                    if (NetworkManager.Instance.IsNetworkAvailable)
                    {
                        OnConnected();
                    }
                    break;
                case NetworkNotificationType.InterfaceDisconnected:
                    if (!NetworkManager.Instance.IsNetworkAvailable)
                    {
                        OnDisconnected();
                    }
                    break;
            }
        }

        private void InstrumentNetworkType()
        {
            // Single key "NetworkType" with the value from NetworkManager, logged under the
            // "Network" category.
            Dictionary<string, string> valuePairsToInstrument = new Dictionary<string, string>()
            {
                { "NetworkType", NetworkManager.Instance.GetNetworkType() }
            };

            ApplicationService.InstrumentationService.LogSysInfo(valuePairsToInstrument, "Network");
        }

    }
}

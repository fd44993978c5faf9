/*
 * Maintains the app header shown by bound views. It holds the app title, switches to an offline
 * variant when the network drops, and can temporarily replace the title with a queue of timed
 * messages. Network changes can arrive on any thread, so they are passed to the UI dispatcher
 * before UpdateNetworkState rewrites AppHeaderText. Queued messages are shown one at a time by
 * DisplayTopMessage; each DispatcherTimer tick removes the shown message and either shows the next
 * one or restores the network-based title. Separately, a counter of loading events drives
 * IsLoading.
 */
namespace ValmeTec.Phone.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Threading;
    using ValmeTec.Phone.Common.Resources;
    using ValmeTec.Phone.Common.ViewModels;
    using Platform;
    using Platform.Logging;
    using Platform.Networking;
    using Microsoft.Phone.Net.NetworkInformation;

    public sealed class ProgressService : ViewModelBase, IProgressService
    {
        /// <summary>
        /// Created on the first message, so a service that never queues a message never creates a
        /// timer; its Tick is wired to MessageTimeout.
        /// </summary>
        private Lazy<DispatcherTimer> timer;

        /// <summary>
        /// Queue of pending messages; while the timer runs, index 0 is the message on screen.
        /// </summary>
        private List<ProgressMessage> currentMessages;
        private string oldHeaderText = null;

        private string appTitle;
        private string appTitleOffline;
        private string appHeaderText;
        private bool isLoading;
        private bool appHeaderVisible;

        /// <summary>
        /// Number of outstanding AddEvent calls, kept at zero or above by the clamping in AddEvent
        /// and RemoveEvent.
        /// </summary>
        private int loadingEventsCount;

        public string AppHeaderText
        {
            get { return appHeaderText; }
            set { SetProperty(ref appHeaderText, value); }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public bool AppHeaderVisible
        {
            get { return appHeaderVisible; }
            set { SetProperty(ref appHeaderVisible, value); }
        }

        public ProgressService(string appTitle)
        {
            // I wish there was a way to do this hack in App.xaml. But this is the
            // only stage we know the UIFlowDirection
            if (AppBase.UIFlowDirection == FlowDirection.RightToLeft)
            {
                // Prefixes a Unicode control character to the title when the UI flows right to
                // left.
                appTitle = string.Format(CultureInfo.CurrentCulture, "\u200f{0}", appTitle);
            }
            // Kept for the online state. The offline variant below appends the resource text in
            // parentheses, so a title of News becomes News, a space, an opening parenthesis, the
            // StateOffline text and a closing parenthesis.
            this.appTitle = appTitle;

            // offline header text
            appTitleOffline = string.Format(CultureInfo.CurrentUICulture, "{0} ({1})", appTitle, CommonResources.StateOffline);
            appHeaderVisible = true;

            NetworkManager.NetworkStatusChanged += NetworkManager_NetworkStatusChanged;
            // Sets the initial header text before any status change event arrives.
            UpdateNetworkState();

            currentMessages = new List<ProgressMessage>();
            timer = new Lazy<DispatcherTimer>(() =>
                        {
                            DispatcherTimer retVal = new DispatcherTimer();
                            retVal.Tick += MessageTimeout;
                            return retVal;
                        });
        }

        private void NetworkManager_NetworkStatusChanged(object sender, NetworkNotificationEventArgs e)
        {
            // Since NetworkStatusChanged could be called on a non-UI thread, we need to dispatch this
            // code to the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.UpdateNetworkState();
            });
        }

        public void UpdateNetworkState()
        {
            if (NetworkManager.Instance.IsNetworkAvailable)
            {
                AppHeaderText = appTitle;
            }
            else
            {
                AppHeaderText = appTitleOffline;
            }
        }

        /// <summary>
        /// Example: AddEvent, AddEvent, RemoveEvent leaves the count at 1 and IsLoading true; a
        /// second RemoveEvent sets it to false.
        /// </summary>
        public void AddEvent()
        {
            // Resets a stray negative count before raising IsLoading for the first outstanding
            // event.
            if (loadingEventsCount <= 0)
            {
                loadingEventsCount = 0;
                IsLoading = true;
            }

            loadingEventsCount++;
        }

        public void RemoveEvent()
        {
            loadingEventsCount--;
            // An extra RemoveEvent with nothing outstanding clamps back to zero instead of going
            // negative, so the next AddEvent still turns IsLoading on.
            if (loadingEventsCount <= 0)
            {
                loadingEventsCount = 0;
                IsLoading = false;
            }
        }

        //Resetting the progress event count
        public void ResetEvent()
        {
            // Outstanding events are dropped, so any RemoveEvent calls that follow only re-clamp
            // to zero.
            this.loadingEventsCount = 0;
            this.IsLoading = false;
        }

        public void AddMessage(string message, int timeoutInMilliseconds = 1000)
        {
            // Delegates with changeOnNextMessage set to false, so the message always waits out its
            // full timeout.
            this.AddMessage(message, false, timeoutInMilliseconds);
        }

        public void AddMessage(string message, bool changeOnNextMessage = false, int timeoutInMilliseconds = 1000)
        {
            // Null or empty messages and timeouts of zero or less are ignored.
            if (!String.IsNullOrEmpty(message) && timeoutInMilliseconds > 0)
            {
                int count = currentMessages.Count;
                // A last message flagged ChangeOnNextMessage is replaced by the new one instead of
                // waiting its turn.
                if (count > 0 && currentMessages[count - 1].ChangeOnNextMessage)
                {
                    // When it is the only message it is the one on screen, so its timer is stopped
                    // before removal. The new message then becomes the sole entry and is displayed
                    // at once.
                    if (count == 1)
                    {
                        timer.Value.Stop();
                    }
                    currentMessages.RemoveAt(count - 1);
                }
                currentMessages.Add(new ProgressMessage(message, timeoutInMilliseconds, changeOnNextMessage));
                // Only an empty queue triggers display; otherwise the message waits for the timer
                // to drain the earlier ones.
                if (currentMessages.Count == 1)
                {
                    DisplayTopMessage();
                }
            }
        }

        private void DisplayTopMessage()
        {
            AppHeaderText = currentMessages[0].Message;
            // Each message uses its own timeout; for example, 1000 ms gives one tick after a
            // second.
            timer.Value.Interval = TimeSpan.FromMilliseconds(currentMessages[0].TimeoutInMs);
            timer.Value.Start();
        }

        private void MessageTimeout(object sender, EventArgs e)
        {
            // Stopped first so the next interval starts fresh in DisplayTopMessage, or so the
            // timer stays idle when the queue is empty.
            timer.Value.Stop();

            currentMessages.RemoveAt(0);

            if (currentMessages.Count > 0)
            {
                DisplayTopMessage();
            }
            else
            {
                // With no messages left, the header returns to the online or offline title.
                UpdateNetworkState();
            }
        }

        public void RemoveAppHeaderText()
        {
            // Only hides the header; the text and the message queue keep updating.
            AppHeaderVisible = false;
        }

        public void ResumeAppHeaderText()
        {
            AppHeaderVisible = true;
        }
    }
}

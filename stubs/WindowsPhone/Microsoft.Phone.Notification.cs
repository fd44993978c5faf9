// Stand-in for the phone's push notification client (Microsoft.Phone.Notification): a named channel
// that the push service gives a URI. The push service is not rebuilt: a channel's URI is made up
// when it is opened and kept for the app, so Find sees it in a later run; no toast arrives by itself:
// the host delivers one (Deliver) to the channels the running app has bound.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Notification
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(IDictionary<string, string> collection)
        {
            Collection = collection;
        }

        public IDictionary<string, string> Collection { get; }
    }

    public class HttpNotificationChannel : IDisposable
    {
        const string ChannelsFile = "__PushChannels";

        /// <summary>The channels the running app holds.</summary>
        static readonly List<HttpNotificationChannel> Held = new List<HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName)
        {
            ChannelName = channelName;
            lock (Held)
                Held.Add(this);
        }

        /// <summary>A toast for the running app: its channels bound to toasts that it listens to get it; false when none does.</summary>
        internal static bool Deliver(IDictionary<string, string> toast)
        {
            List<HttpNotificationChannel> listening;
            lock (Held)
                listening = Held.FindAll(channel => channel.IsShellToastBound && channel.ShellToastNotificationReceived != null);
            foreach (HttpNotificationChannel channel in listening)
                channel.ShellToastNotificationReceived(channel, new NotificationEventArgs(toast));
            return listening.Count > 0;
        }

        public string ChannelName { get; }

        public Uri ChannelUri { get; private set; }

        public bool IsShellToastBound { get; private set; }

        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;

        static Dictionary<string, Channel> ReadChannels() => PhoneStore.Read<Dictionary<string, Channel>>(ChannelsFile) ?? new Dictionary<string, Channel>();

        public static HttpNotificationChannel Find(string channelName)
        {
            Channel channel;
            if (!ReadChannels().TryGetValue(channelName, out channel))
                return null;
            return new HttpNotificationChannel(channelName) { ChannelUri = channel.Uri, IsShellToastBound = channel.ToastBound };
        }

        public void Open()
        {
            if (Find(ChannelName) != null)
                throw new InvalidOperationException("A channel with this name is open already.");
            ChannelUri = new Uri("urn:push-channel:" + Guid.NewGuid().ToString("N"));
            Keep();
        }

        public void BindToShellToast()
        {
            IsShellToastBound = true;
            Keep();
        }

        public void UnbindToShellToast()
        {
            IsShellToastBound = false;
            Keep();
        }

        public void Close()
        {
            Dictionary<string, Channel> channels = ReadChannels();
            channels.Remove(ChannelName);
            PhoneStore.Write(ChannelsFile, channels);
        }

        public void Dispose()
        {
        }

        void Keep()
        {
            Dictionary<string, Channel> channels = ReadChannels();
            channels[ChannelName] = new Channel { Uri = ChannelUri, ToastBound = IsShellToastBound };
            PhoneStore.Write(ChannelsFile, channels);
        }

        class Channel
        {
            public Uri Uri { get; set; }
            public bool ToastBound { get; set; }
        }
    }
}

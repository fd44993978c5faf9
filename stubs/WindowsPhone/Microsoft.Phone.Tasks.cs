// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): the e-mail compose screen, the browser,
// the store and the media player. The phone's apps are not rebuilt; Show prints what it would open.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }

        public void Show()
        {
            Console.WriteLine("email compose: to {0}; cc {1}; subject {2}", To, Cc, Subject);
            Console.WriteLine(Body);
        }
    }

    /// <summary>The browser: Show prints the address it would open.</summary>
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("web browser: {0}", Uri);
        }
    }

    public enum MarketplaceContentType
    {
        Applications = 1,
        Music = 2
    }

    /// <summary>The store's page of an app (this app when no identifier is given): Show prints it.</summary>
    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;

        public void Show()
        {
            Console.WriteLine("store detail: {0} {1}", ContentType, ContentIdentifier ?? "(this app)");
        }
    }

    /// <summary>The store's rating page of this app: Show prints it.</summary>
    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("store review: (this app)");
        }
    }

    public enum MediaLocationType
    {
        None,
        Install,
        Data
    }

    [Flags]
    public enum MediaPlaybackControls
    {
        None = 0,
        Pause = 1,
        Stop = 2,
        Seek = 4,
        FastForward = 8,
        Rewind = 16,
        Skip = 32,
        All = Pause | Stop | Seek | FastForward | Rewind | Skip
    }

    public enum MediaPlayerOrientation
    {
        Landscape,
        Portrait
    }

    /// <summary>The media player: Show prints the media it would play.</summary>
    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }
        public MediaLocationType Location { get; set; }
        public MediaPlaybackControls Controls { get; set; }
        public MediaPlayerOrientation Orientation { get; set; }

        public void Show()
        {
            Console.WriteLine("media player: {0}", Media);
        }
    }
}

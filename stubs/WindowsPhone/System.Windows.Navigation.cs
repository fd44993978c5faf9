// Stand-in for Silverlight's System.Windows.Navigation: what a frame tells about a navigation, and
// its back-stack entries.
namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode navigationMode, bool isNavigationInitiator)
        {
            Content = content;
            Uri = uri;
            NavigationMode = navigationMode;
            IsNavigationInitiator = isNavigationInitiator;
        }

        public object Content { get; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
        public bool IsNavigationInitiator { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    /// <summary>A page in the back stack, kept to be shown again.</summary>
    public sealed class JournalEntry
    {
        public Uri Source { get; internal set; }
        internal object Content { get; set; }
    }

    /// <summary>The query of the URI a page was navigated to, its values decoded.</summary>
    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            string text = uri.OriginalString;
            int query = text.IndexOf('?');
            if (query < 0)
                return;
            foreach (string pair in text.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                QueryString[Net.WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals))] = equals < 0 ? string.Empty : Net.WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
        }

        public Collections.Generic.IDictionary<string, string> QueryString { get; } = new Collections.Generic.Dictionary<string, string>();
    }
}

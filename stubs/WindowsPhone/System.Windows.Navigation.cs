// Stand-in for Silverlight's System.Windows.Navigation: what a frame tells about a navigation.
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
}

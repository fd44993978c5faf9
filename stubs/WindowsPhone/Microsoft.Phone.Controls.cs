// Stand-in for the phone's Microsoft.Phone.Controls: the app's root frame with its back stack, pages
// and panorama items (only what is called).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The root frame: the page URI it shows and its back stack. Setting Source (or GoBack) moves
    /// to the page and raises Navigated.
    /// </summary>
    public class PhoneApplicationFrame : FrameworkElement
    {
        readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
        Uri source;

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Brush Background { get; set; }

        public bool CanGoBack => backStack.Count > 0;

        public IEnumerable<JournalEntry> BackStack => backStack;

        public Uri Source
        {
            get { return source; }
            set
            {
                if (source != null)
                    backStack.Push(new JournalEntry { Source = source });
                source = value;
                Navigated?.Invoke(this, new NavigationEventArgs(null, value, NavigationMode.New, true));
            }
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("No entry in the back stack");
            source = backStack.Pop().Source;
            Navigated?.Invoke(this, new NavigationEventArgs(null, source, NavigationMode.Back, true));
        }

        /// <summary>Removes the newest back-stack entry; null when the stack is empty.</summary>
        public JournalEntry RemoveBackEntry()
        {
            return backStack.Count > 0 ? backStack.Pop() : null;
        }
    }

    /// <summary>The toolkit's frame with page transitions; transitions are not drawn here.</summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PhoneApplicationPage : FrameworkElement
    {
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }
}

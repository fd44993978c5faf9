// Stand-in for the phone's Microsoft.Phone.Controls and its toolkit: the app's root frame, which
// builds the page a URI names from its XAML and keeps the back stack of page instances, the pages,
// the pivot and panorama items, and the toolkit's tilt effect and rotate transition (not drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The root frame. Navigating (Navigate, Source or GoBack) completes on the UI thread, as on the
    /// phone: the page class that the XAML at the URI names is created (a page in the back stack is
    /// shown again), the old page gets OnNavigatedFrom, Navigated is raised, the new page gets
    /// OnNavigatedTo, then the page's elements are loaded.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<JournalEntry> backStack = new Stack<JournalEntry>();
        Uri source;

        public PhoneApplicationFrame()
        {
            Created = this;
        }

        /// <summary>The frame the app made last: the one the phone navigates to the start page.</summary>
        internal static PhoneApplicationFrame Created { get; private set; }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;

        public bool CanGoBack => backStack.Count > 0;

        public IEnumerable<JournalEntry> BackStack => backStack;

        /// <summary>The URI of the page shown.</summary>
        public Uri CurrentSource { get; private set; }

        /// <summary>The URI of the page shown, or of the one being navigated to.</summary>
        public Uri Source
        {
            get { return source; }
            set { Navigate(value); }
        }

        public bool Navigate(Uri uri)
        {
            source = uri;
            Dispatcher.BeginInvoke(() => Complete(uri, NavigationMode.New, null));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("No entry in the back stack");
            JournalEntry entry = backStack.Pop();
            source = entry.Source;
            Dispatcher.BeginInvoke(() => Complete(entry.Source, NavigationMode.Back, (PhoneApplicationPage)entry.Content));
        }

        /// <summary>Removes the newest back-stack entry; null when the stack is empty.</summary>
        public JournalEntry RemoveBackEntry()
        {
            return backStack.Count > 0 ? backStack.Pop() : null;
        }

        void Complete(Uri uri, NavigationMode mode, PhoneApplicationPage page)
        {
            try
            {
                page = page ?? CreatePage(uri);
            }
            catch (Exception ex)
            {
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs(uri, ex is TargetInvocationException ? ex.InnerException : ex);
                NavigationFailed?.Invoke(this, failed);
                if (!failed.Handled)
                    Application.RaiseUnhandledException(failed.Exception);
                return;
            }
            NavigationEventArgs args = new NavigationEventArgs(page, uri, mode, true);
            PhoneApplicationPage old = Content as PhoneApplicationPage;
            if (old != null)
            {
                // As on the phone, the page left is in the back stack when it hears of it.
                if (mode == NavigationMode.New)
                    backStack.Push(new JournalEntry { Source = CurrentSource, Content = old });
                old.NavigatedFrom(args);
            }
            page.NavigationContext = new NavigationContext(uri);
            page.Parent = this;
            CurrentSource = source = uri;
            Content = page;
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
            Dispatcher.BeginInvoke(page.RaiseLoaded);
        }

        /// <summary>An instance of the page class (x:Class) of the XAML at the URI.</summary>
        static PhoneApplicationPage CreatePage(Uri uri)
        {
            Assembly assembly;
            string className = (string)XamlLoader.Read(uri, out assembly).Attribute(System.Xml.Linq.XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            return (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(className, true));
        }

        /// <summary>The app leaves the screen (the phone deactivates it) and comes back: what the shown page gets.</summary>
        internal void Suspend()
        {
            (Content as PhoneApplicationPage)?.NavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/", UriKind.Absolute), NavigationMode.New, false));
        }

        internal void Resume()
        {
            if (Content is PhoneApplicationPage page)
                page.NavigatedTo(new NavigationEventArgs(page, CurrentSource, NavigationMode.Back, false));
        }
    }

    /// <summary>The toolkit's frame with page transitions; transitions are not drawn here.</summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PhoneApplicationPage : UserControl
    {
        public IApplicationBar ApplicationBar { get; set; }
        public PageOrientation Orientation { get; internal set; } = PageOrientation.PortraitUp;
        public NavigationContext NavigationContext { get; internal set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            OrientationChanged?.Invoke(this, e);
        }

        internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);

        internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }

    public enum PageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        LandscapeLeft = 18,
        LandscapeRight = 34
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; internal set; }
    }

    public class ObscuredEventArgs : EventArgs
    {
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>Pages through its items; each item shown is loaded into a PivotItem.</summary>
    public class Pivot : Selector
    {
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        /// <summary>A pivot always shows an item: the first, when its items come.</summary>
        protected override void OnItemsChanged()
        {
            if (SelectedIndex < 0 && ItemsSource != null && ItemsSource.Cast<object>().Any())
                SelectedIndex = 0;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
                LoadedPivotItem?.Invoke(this, new PivotItemEventArgs(SelectedItem as PivotItem ?? new PivotItem { Content = SelectedItem }));
        }
    }

    public class PivotItem : ContentControl
    {
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item)
        {
            Item = item;
        }

        public PivotItem Item { get; }
    }

    /// <summary>The toolkit's tilt effect: the element types that tilt when pressed (not drawn).</summary>
    public static class TiltEffect
    {
        public static IList<Type> TiltableItems { get; } = new List<Type>();
    }

    public enum RotateTransitionMode
    {
        In90Clockwise,
        In90Counterclockwise,
        In180Clockwise,
        In180Counterclockwise
    }

    /// <summary>The toolkit's rotate transition; not drawn, so it completes as soon as it begins.</summary>
    public class RotateTransition
    {
        public RotateTransitionMode Mode { get; set; }

        public ITransition GetTransition(UIElement element) => new Transition();

        class Transition : ITransition
        {
            public event EventHandler Completed;

            public void Begin() => Completed?.Invoke(this, EventArgs.Empty);

            public void Stop()
            {
            }
        }
    }

    public interface ITransition
    {
        event EventHandler Completed;

        void Begin();

        void Stop();
    }
}

namespace Microsoft.Phone.Controls.Primitives
{
    public class PivotHeadersControl : FrameworkElement
    {
    }
}

/*
 * Builds a phone application bar from items declared in XAML and attaches it to the page that
 * holds it. On each Loaded it creates the bar once, forwards the bar's StateChanged and adds every
 * item. It then syncs visibility and walks up Parent to the nearest PhoneApplicationPage to set
 * the bar there. Mode is kept in a field, so a value set before loading applies when the bar is
 * made.
 */
namespace ValmeTec.Phone.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Markup;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    /// <summary>
    /// An application bar declared in a page's XAML: when it is loaded it builds the phone's bar
    /// from its items and sets it on its page. Tapped is raised with the item the user tapped.
    /// </summary>
    [ContentProperty("Items")]
    public class ApplicationBarWrapper : FrameworkElement
    {
        private ApplicationBarMode mode;

        public ApplicationBarWrapper()
        {
            this.Items = new Collection<ApplicationBarWrapperItem>();
            // Loaded can be raised more than once, for example when the page is shown again, and
            // OnLoaded handles the repeats.
            this.Loaded += this.OnLoaded;
        }

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        public event EventHandler Tapped;

        public Collection<ApplicationBarWrapperItem> Items { get; private set; }

        public IApplicationBar ApplicationBar { get; private set; }

        public ApplicationBarMode Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                this.mode = value;
                if (this.ApplicationBar != null)
                {
                    this.ApplicationBar.Mode = value;
                }
            }
        }

        internal void OnTapped(ApplicationBarWrapperItem item)
        {
            this.Tapped?.Invoke(item, EventArgs.Empty);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Only the items present at the first Loaded are added to the bar; later changes to
            // Items don't reach it.
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar { Mode = this.mode };
                this.ApplicationBar.StateChanged += (s, args) => this.StateChanged?.Invoke(this, args);
                foreach (ApplicationBarWrapperItem item in this.Items)
                {
                    item.AddToApplicationBar(this.ApplicationBar);
                }
            }

            // Visibility is read on each Loaded, so Collapsed hides the bar the next time the
            // wrapper loads.
            this.ApplicationBar.IsVisible = this.Visibility == Visibility.Visible;
            DependencyObject parent = this.Parent;
            // The walk stops at a parent that isn't a FrameworkElement. With no page above, the
            // bar is built but set on no page.
            while (parent != null && !(parent is PhoneApplicationPage))
            {
                parent = (parent as FrameworkElement)?.Parent;
            }

            if (parent != null)
            {
                ((PhoneApplicationPage)parent).ApplicationBar = this.ApplicationBar;
            }
        }
    }

    /// <summary>Application bars a page chooses between.</summary>
    [ContentProperty("Items")]
    public class ApplicationBarWrapperSelector : FrameworkElement
    {
        public ApplicationBarWrapperSelector()
        {
            this.Items = new Collection<ApplicationBarWrapper>();
        }

        public Collection<ApplicationBarWrapper> Items { get; private set; }
    }
}

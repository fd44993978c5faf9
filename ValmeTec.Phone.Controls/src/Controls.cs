namespace ValmeTec.Phone.Controls
{
    using System;
    using System.Collections;
    using System.Windows.Controls;
    using ValmeTec.Phone.Controls.Utils;

    /// <summary>A headline of a news list.</summary>
    public class NewsItemControl : ContentControl
    {
    }

    /// <summary>An ad unit placed in a list or an article.</summary>
    public class PhoneAds : ContentControl
    {
    }

    /// <summary>
    /// Shows a slideshow's slides one at a time, from the slide at StartIndex: LoadedItems when its
    /// slides are loaded, CurrentItemChanged with the index of each slide shown.
    /// </summary>
    public class SlideshowView : Selector
    {
        public event EventHandler<EventArgs<IList>> LoadedItems;

        public event EventHandler<EventArgs<int>> CurrentItemChanged;

        public int StartIndex { get; set; }

        protected override void OnItemsChanged()
        {
            IList slides = this.ItemsSource as IList;
            if (slides != null && slides.Count > 0)
            {
                this.LoadedItems?.Invoke(this, new EventArgs<IList>(slides));
                this.SelectedIndex = this.StartIndex;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            this.CurrentItemChanged?.Invoke(this, new EventArgs<int>(this.SelectedIndex));
        }
    }
}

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
    /// Shows a slideshow's slides one at a time: LoadedItems when its slides are loaded,
    /// CurrentItemChanged with the index of each slide shown.
    /// </summary>
    public class SlideshowView : ContentControl
    {
        public event EventHandler<EventArgs<IList>> LoadedItems;

        public event EventHandler<EventArgs<int>> CurrentItemChanged;
    }
}

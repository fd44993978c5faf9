// The part of the page that the XAML build generates from Slideshow.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.Pages.Views
{
    public partial class Slideshow
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal ValmeTec.Phone.Controls.SlideshowView SlideshowXamlElement;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/Slideshow.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.SlideshowXamlElement = (ValmeTec.Phone.Controls.SlideshowView)this.FindName("SlideshowXamlElement");
        }
    }
}

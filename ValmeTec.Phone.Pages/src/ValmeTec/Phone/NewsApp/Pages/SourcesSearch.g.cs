// The part of the page that the XAML build generates from SourcesSearch.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.NewsApp.Pages
{
    public partial class SourcesSearch
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.ListBox RegionList;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapper appBar;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/SourcesSearch.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.RegionList = (System.Windows.Controls.ListBox)this.FindName("RegionList");
            this.appBar = (ValmeTec.Phone.Controls.ApplicationBarWrapper)this.FindName("appBar");
        }
    }
}

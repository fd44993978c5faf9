// The part of the page that the XAML build generates from MultiNews.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.Pages.Views
{
    public partial class MultiNews
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapper appBar;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton addButton;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton deleteButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/MultiNews.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.appBar = (ValmeTec.Phone.Controls.ApplicationBarWrapper)this.FindName("appBar");
            this.addButton = (ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton)this.FindName("addButton");
            this.deleteButton = (ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton)this.FindName("deleteButton");
        }
    }
}

// The part of the page that the XAML build generates from PartnerPano.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.Pages.Views
{
    public partial class PartnerPano
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/PartnerPano.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
        }
    }
}

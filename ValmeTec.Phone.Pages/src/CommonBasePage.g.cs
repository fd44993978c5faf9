// The part of the page that the XAML build generates from CommonBasePage.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.Pages.Views
{
    public partial class CommonBasePage
    {
        internal Microsoft.Phone.Shell.ProgressIndicator ProgressIndicator;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/CommonBasePage.xaml", System.UriKind.Relative));
            this.ProgressIndicator = (Microsoft.Phone.Shell.ProgressIndicator)this.FindName("ProgressIndicator");
        }
    }
}

// The part of the App that the XAML build generates from App.xaml: InitializeComponent, which loads it.
namespace ValmeTec.Phone.NewsApp
{
    public partial class App
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.NewsApp;component/App.xaml", System.UriKind.Relative));
        }
    }
}

// The part of the page that the XAML build generates from ArticleReader.xaml: its named elements and
// InitializeComponent, which loads the view.
namespace ValmeTec.Phone.Pages.Views
{
    public partial class ArticleReader
    {
        internal System.Windows.Controls.Grid LayoutRoot;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapper appBar;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton styleFontButton;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton smallerFontButton;

        internal ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton largerFontButton;

        internal System.Windows.Style ArticleReaderLoadingTextStyle;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/ValmeTec.Phone.Pages;component/Views/ArticleReader.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.appBar = (ValmeTec.Phone.Controls.ApplicationBarWrapper)this.FindName("appBar");
            this.styleFontButton = (ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton)this.FindName("styleFontButton");
            this.smallerFontButton = (ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton)this.FindName("smallerFontButton");
            this.largerFontButton = (ValmeTec.Phone.Controls.ApplicationBarWrapperIconButton)this.FindName("largerFontButton");
            this.ArticleReaderLoadingTextStyle = (System.Windows.Style)this.FindName("ArticleReaderLoadingTextStyle");
        }
    }
}

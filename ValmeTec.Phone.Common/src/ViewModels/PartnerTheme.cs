/*
 * View model holding a partner's theme map and banner, with each change going through the
 * inherited SetProperty.
 */
namespace ValmeTec.Phone.Common.ViewModels
{
    using System.Collections.Generic;

    using ValmeTec.Phone.Common.Providers;
          
    public class PartnerTheme : ViewModelBase, IPartnerThemeViewModel
    {
        // Fields
        private Dictionary<string, string> theme;
        private string banner;
        private IPartnerThemeProvider provider;

        // Properties
        public Dictionary<string, string> Theme
        {
            get { return theme; }
            set { SetProperty(ref theme, value, "Theme"); }
        }

        public string Banner
        {
            get { return banner; }
            set { SetProperty(ref banner, value, "Banner"); }
        }

        // Constructor
        public PartnerTheme(Dictionary<string, string> theme, string banner)
        {
            Theme = theme;
            Banner = banner;
        }
    }

      
}

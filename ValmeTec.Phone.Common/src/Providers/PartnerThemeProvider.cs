using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;
using Microsoft.CSS.Core;
using Newtonsoft.Json.Linq;
using Platform;

namespace ValmeTec.Phone.Common.Providers
{
    /// <summary>
    /// Downloads a partner style sheet and maps its colours to theme keys using the ThemeMap.json
    /// resource.
    /// </summary>
    public class PartnerThemeProvider : NetworkProvider, IPartnerThemeProvider
    {
        private string banner;

        public PartnerThemeProvider(PartnerThemeInfo themeInfo)
            : base(new NetworkInfo("CustomPanoCssFeed"))
        {
            info.UrlParams["url"] = themeInfo.CssUrl;
            // The banner is kept aside and passed to the theme unchanged.
            banner = themeInfo.Banner;
        }

        protected override object ParseResponseString(string data)
        {
            // Relative URI resolved against the application's packaged resources.
            string mapFileUri = "ThemeMap.json";
            //parse CSS
            CssParser parser = new CssParser();
            // The parsed sheet is read against the map; ExtractTheme returns the dictionary that
            // GetPartnerThemeAsync casts.
            StyleSheet css = parser.Parse(data, false);

            //generate color map
            using (StreamReader streamReader = new StreamReader(Application.GetResourceStream(new Uri(mapFileUri, UriKind.Relative)).Stream))
            {
                string json = streamReader.ReadToEnd();
                return ThemeUtils.ExtractTheme(css, JObject.Parse(json));
            }
        }

        /// <summary>
        /// get the theme json from the partner theme service
        /// </summary>
        /// <returns>the partner theme built from a dictionary of colors</returns>
        public async Task<PartnerTheme> GetPartnerThemeAsync()
        {
            ResponseData response = await GetNetworkResponse(NetworkOptions.None);
            // Null if there was no response or it held no dictionary; that null is handed to PartnerTheme as is.
            Dictionary<string, string> themeIndex = response?.DataObject as Dictionary<string, string>;
            return new Common.ViewModels.PartnerTheme(themeIndex, banner);
        }
    }
}

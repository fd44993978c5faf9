/*
 * Serves a fixed partner theme for testing. The theme dictionary is extracted from a bundled CSS
 * file mapped through ThemeMap.json, the banner is a constant image URL, and GetPartnerThemeAsync
 * awaits the theme and then the banner before combining them into a PartnerTheme.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Mock;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    public class MockPartnerThemeProvider : IPartnerThemeProvider
    {
        public Task<Dictionary<string, string>> GetThemeAsync()
        {
            const string CssFileName = "Mock/MockData/MockTheme.css";
            const string JsonFileName = "ThemeMap.json";

            var cssFile = FileMocker.CreateFromCssFile(CssFileName);
            var jsonFile = FileMocker.CreateFromJsonFile(JsonFileName);
            // ThemeUtils.ExtractTheme combines the loaded CSS file with the JSON map into the
            // name-to-value theme dictionary.
            var theme = ThemeUtils.ExtractTheme(cssFile, jsonFile);
            return Task.FromResult(theme);
        }

        public Task<string> GetBannerAsync()
        {
            return Task.FromResult("http://images.example//banner/i/9E/2C4A2A49AEC7EBBFC9D5A67F9B6FD.png");
        }

        public async Task<PartnerTheme> GetPartnerThemeAsync()
        {
            var theme = await GetThemeAsync();
            var banner = await GetBannerAsync();

            return new PartnerTheme(theme, banner);
        }
    }
}

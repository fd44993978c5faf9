/*
 * Gives the featured partner's theme. The constructor starts loading the partner item at once.
 * GetPartnerThemeAsync awaits that load and then resolves a theme provider from the container with
 * the partner's CSS URL and banner. When there is no partner, it returns an empty theme.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.Common.Providers
{
    public class FeaturedPartnerThemeProvider : IPartnerThemeProvider
    {
        private IPartnerProvider partnerProvider;

        private Task initializeSource;

        private SourceModel source;

        private async Task InitializeSourceAsync()
        {
            this.source = await this.partnerProvider.GetPartnerItem();
        }

        public FeaturedPartnerThemeProvider(IPartnerProvider partnerProvider)
        {
           this.partnerProvider = partnerProvider;
           this.initializeSource = InitializeSourceAsync();
        }

        public async Task<PartnerTheme> GetPartnerThemeAsync()
        {
            // The stored task is awaited, so the partner is fetched once per instance no matter
            // how many calls are made.
            await this.initializeSource;
            if (this.source == null)
            {
                return new PartnerTheme(new Dictionary<string, string>(), string.Empty);
            }

            IPartnerThemeProvider partnerThemeProvider = ApplicationService.Container.Resolve<IPartnerThemeProvider, PartnerThemeInfo>(new PartnerThemeInfo(this.source.CssUrl, this.source.Banner));

            return await partnerThemeProvider.GetPartnerThemeAsync();
        }
    }
}

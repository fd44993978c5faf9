using System.Globalization;
using Microsoft.AppEx.Sports.SportsEnums;

namespace ValmeTec.Sports.Services.Utilities
{
    /// <summary>
    /// Builds the addresses of league, team and player pictures on the static resources server:
    /// {StaticResourcesServerPath}/{league}/{type}/{size}/{id}.png.
    /// </summary>
    public static class ImageUrlConstructor
    {
        /// <summary>
        /// Empty when the league's logos of that type are turned off in its configuration.
        /// </summary>
        public static string GetImageUrl(League league, ImageType imageType, string size, string id)
        {
            if (!SportsConfigurationManager.AreLeagueLogosEnabled(league.ToString(), imageType.ToString()))
            {
                return string.Empty;
            }

            return BuildUrl(league, imageType, size, id);
        }

        /// <summary>
        /// The default suggestion picture when the league's search logos of that type are turned off.
        /// </summary>
        public static string GetSearchEntityImageUrl(League league, ImageType imageType, ImageSize size, string id)
        {
            if (!SportsConfigurationManager.AreSearchLeagueLogosEnabled(league.ToString(), imageType.ToString()))
            {
                return AppSearchProvider.SuggestionImageUrlDefault;
            }

            return BuildUrl(league, imageType, size.ToString(), id);
        }

        private static string BuildUrl(League league, ImageType imageType, string size, string id)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}/{4}.png", SportsConfigurationManager.GetStaticResourcesServerPath(), league, imageType, size, id);
        }
    }
}

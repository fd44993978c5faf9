/*
 * Attribute that fills a string property with a logo link built from a fixed base path, a logo id
 * and the ImageSize name, with Medium as the default size.
 */
using System;

namespace ValmeTec.Phone.Common.Mock
{
    /// <summary>
    ///     Sets property value as a string that contians a team logo link.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class TeamLogoUrlAttribute : Attribute, IMockableAttribute
    {
        public ImageSize ImageSize { get; private set; }

        public TeamLogoUrlAttribute()
        {
            ImageSize = ImageSize.Medium;
        }

        public TeamLogoUrlAttribute(ImageSize imageSize)
        {
            ImageSize = imageSize;
        }

        private static string[] teamLogoId = new string[] { "25", "24", "29", "9", "14", "4", "11", "18" };

        public Func<object> GetGenerator()
        {
            return () =>
                {
                    // The id is picked by TeamID.randomTeam, the slot the full-name generator last
                    // stored, read when the generator runs rather than when it is built.
                    return "http://sports.example/nbateamlogos/" + teamLogoId[TeamID.randomTeam] + "-" + ImageSize.ToString() + ".png";
                };
        }
    }
}

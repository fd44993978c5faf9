/*
 * Holds a stylesheet link and a banner value, both set by the constructor and still publicly
 * settable afterwards.
 */
using ValmeTec.Phone.Common.Mock;

namespace ValmeTec.Phone.Common.Models
{
    public sealed class PartnerThemeInfo
    {
        public PartnerThemeInfo(string cssUrl, string banner)
        {
            CssUrl = cssUrl;
            Banner = banner;
        }

        public string CssUrl { get; set; }

        public string Banner { get; set; }
    }
}

/*
 * Settable data types for a market's featured partners: a PartnerDataView holds a list of
 * PartnerSourceView, each a flat set of strings with no checks, so any of them can be null.
 */
namespace ValmeTec.Client.Types.Partner
{
    using System.Collections.Generic;

    /// <summary>
    /// The featured partners of a market.
    /// </summary>
    public class PartnerDataView
    {
        public IList<PartnerSourceView> Sources { get; set; }
    }

    public class PartnerSourceView
    {
        public string Id { get; set; }
        public string FeedName { get; set; }
        public string ClusterLogo { get; set; }
        public string CssUrl { get; set; }
        public string HeaderLogo { get; set; }
        public string DisplayName { get; set; }
        public string FeaturedCategory { get; set; }
        public string Description { get; set; }
    }
}

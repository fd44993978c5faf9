/*
 * Declares the ad service contract: callers request an ad for an AdContext, optionally with
 * NetworkOptions and a context key, or turn raw ad units from JSON responses into Ad models.
 */
namespace ValmeTec.Phone.Common
{
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Utils;
    using Newtonsoft.Json.Linq;
    using ValmeTec.Phone.Controls;
    using ValmeTec.Phone.Common.Settings;
    using ValmeTec.Phone.Common.Providers;
    using Platform.Instrumentation;

    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    /// <summary>
    /// Where in the app an ad is requested; passed to GetAdAsync and ChooseAd.
    /// </summary>
    public enum AdContext
    {
        Article,
        Cluster,
        Video,
        L2,
        Partner
    }

    public enum AdSize
    {
        Small720,
        Small1080,
        Large720,
        Large1080
    }

    public interface IAdService
    {
        bool IsAdsEnabled();
        Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None, string contextKey = null);
        Task<Ad> GetAdAsync(AdContext context, string contextKey = null);
        Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None);
        Ad ChooseAd(AdContext context, IEnumerable<Client.Types.CommonJson.AdUnit> adUnits, string source);
        /// <summary>
        /// Builds a string-keyed dictionary holding one Ad per entry from cluster ad data.
        /// </summary>
        Dictionary<string, Ad> TransformClusterAds(IEnumerable<Client.Types.CommonJson.ClusterAd> clusters);
        void TransformPartnerAds(string partnerKey, IEnumerable<Client.Types.CommonJson.AdUnit> articleAds);
    }
}

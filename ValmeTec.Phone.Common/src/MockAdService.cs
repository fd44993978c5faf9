/*
 * Ad service with ads turned off: IsAdsEnabled returns false, every lookup or transform that
 * returns a value returns null, and TransformPartnerAds does nothing.
 */
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Providers;
using ValmeTec.Phone.Common.Utils;
using ValmeTec.Phone.Controls;
using Platform.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValmeTec.Phone.Common
{
	/// <summary>
	/// No ads only.
	/// </summary>
	public class MockAdService : IAdService
	{
		/// <summary>
		/// The provider is neither used nor stored.
		/// </summary>
		public MockAdService(IAdProvider provider)
		{
		}

		public bool IsAdsEnabled()
		{
			return false;
		}

		/// <summary>
		/// Each GetAdAsync overload finishes at once with a null ad, so callers must handle a null
		/// result.
		/// </summary>
		public async Task<Ad> GetAdAsync(AdContext context, string contextKey = null)
		{
			return null;
		}

		public async Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None)
		{
			return null;
		}

		public async Task<Ad> GetAdAsync(AdContext context, NetworkOptions networkOptions = NetworkOptions.None, string contextKey = null)
		{
			return null;
		}

		public Ad ChooseAd(AdContext context, IEnumerable<AdUnit> adUnits, string source)
		{
			return null;
		}

		/// <summary>
		/// Returns null, not an empty dictionary, so callers must check before enumerating.
		/// </summary>
		public Dictionary<string, Ad> TransformClusterAds(IEnumerable<ClusterAd> clusters)
		{
			return null;
		}

		public void TransformPartnerAds(string partnerKey, IEnumerable<AdUnit> articleAds)
		{
		}
	}
}

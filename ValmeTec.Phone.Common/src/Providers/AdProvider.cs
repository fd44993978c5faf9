/*
 * Downloads ad data through the NetworkProvider base and turns the JSON into an AdInformation. The
 * constructor fixes the market in the network info, ParseResponseString converts the body during
 * the base download, and GetAdDataAsync unwraps the result for callers.
 */
namespace ValmeTec.Phone.Common.Providers
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using ValmeTec.Client.Types.CommonJson;
    using ValmeTec.Phone.Common.Models;
    using ValmeTec.Phone.Common.Utils;
    using Platform;
    using Microsoft.Phone.Net.NetworkInformation;

    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "ad", Justification = "Field 'ad' is not a single string. There are lowercase and uppercase letters.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Shall be refactored.")]
    public class AdProvider : NetworkProvider, IAdProvider
    {
        public AdProvider(NetworkInfo info, string market = null) : base(info)
        {
            // Without an explicit market, the device's current market is used. The chosen market
            // is then mapped through the CMS override before it is stored in the network info.
            string adMarket = string.IsNullOrEmpty(market) ? Platform.Globalization.Marketization.GetCurrentMarket() : market;
            GlobalizationUtils.SetMarketToNetworkInfo(info, GlobalizationUtils.GetCMSMarketOverride(adMarket));
        }

        /// <summary>
        /// Parses downloaded data JSON string
        /// </summary>
        /// <param name="data">JSON to parse</param>
        /// <returns>Ad information, empty if the data could not be parsed</returns>
        protected override object ParseResponseString(string data)
        {
            AdsData adsData = BedrockUtils.ParseAdData(data);

            var adInfomation = new AdInformation();
            // When parsing fails the lists stay null, but a non-null object is still returned, so
            // the base TransformData does not mark the response as failed.
            if (adsData != null)
            {
                adInfomation.ArticleReaderAds = adsData.ArticleReaderAds;
                adInfomation.ClusterAds = adsData.ClusterAds;
                adInfomation.VideoAds = adsData.VideoAds;
            }
            return adInfomation;
        }

        public async Task<AdInformation> GetAdDataAsync(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var responseData = await GetNetworkResponse(networkOptions);
            if (responseData == null || responseData.DataObject == null)
            {
                // Null means the download threw or produced no data object.
                return null;
            }

            return (AdInformation)responseData.DataObject;
        }
    }
}

/*
 * Parses a response into a cluster group and turns the first hero cluster that passes validation
 * into a HeroModel. The constructor writes the market onto the NetworkInfo it hands to the base
 * class. GetModel awaits the base network call and reads the model from the response's DataObject.
 * GetEntity cleans the headline and copies images, focal points, dates, source and content id from
 * the view.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ValmeTec.Client.Types.ClusterGroupJson;
using ValmeTec.Client.Types.CommonJson;
using ValmeTec.Phone.Common.Models;
using ValmeTec.Phone.Common.Utils;
using Platform;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    public sealed class HeroProvider : NetworkProvider, IModelProvider<HeroModel> 
    {
        public HeroProvider(NetworkInfo info, string market = null)
            : base(info)
        {
            var networkInfo = info;
            // The info passed in is the same object given to the base constructor, so the market
            // set here applies to that provider's requests.
            GlobalizationUtils.SetMarketToNetworkInfo(networkInfo, GlobalizationUtils.GetCMSMarketOverride(market));
        }

        public async Task<HeroModel> GetModel(NetworkOptions networkOptions = NetworkOptions.None)
        {
            var response = await GetNetworkResponse(networkOptions);

            // `as` yields null when DataObject is not a HeroModel, for example when parsing found
            // no valid hero.
            return (HeroModel)(response.DataObject as HeroModel);
        }

        private static HeroModel GetEntity(HeroView brHero)
        {
            HeroModel hero = new HeroModel();
            // Paragraph tags are replaced with a space before other tags are stripped, so separate
            // paragraphs do not run together.
            hero.Headline = DataUtils.CleanHtmlTags(brHero.Content.Headline, "p", " ");
            hero.Headline = DataUtils.CleanHtmlTags(hero.Headline).Trim();
            hero.Headline = DataUtils.CleanSpecialCharacters(hero.Headline);
            // Decoding runs last, so entities become literal characters only after tag stripping
            // and special-character cleaning are done.
            hero.Headline = WebUtility.HtmlDecode(hero.Headline);

            // template type
            hero.Type = brHero.Template;

            // low resolution image 
            var lowResImage = BedrockUtils.GetImageSize(brHero.HeroImage.Image, ImageTypeView.HeroComponentRectangle);
            // When no image of this type exists, the low resolution fields keep their defaults.
            if (lowResImage != null)
            {
                hero.ImageLowRes = lowResImage.Url.AbsoluteUri;
                hero.ImageLowResFocalPointX = lowResImage.FocalPointX;
                hero.ImageLowResFocalPointY = lowResImage.FocalPointY;
            }

            // high resolution image
            var highResImage = BedrockUtils.GetImageSize(brHero.HeroImage.Image, ImageTypeView.Default);
            if (highResImage != null)
            {
                hero.ImageHighRes = highResImage.Url.AbsoluteUri;
                hero.ImageHighResFocalPointX = highResImage.FocalPointX;
                hero.ImageHighResFocalPointY = highResImage.FocalPointY;
                // Height and Width come only from the high resolution image.
                hero.Height = highResImage.Height;
                hero.Width = highResImage.Width;
            }

            hero.Anchor = brHero.HeroImage.AnchorPoint;
            // The updated time is used when present, otherwise the published time; with no
            // PublicationDate the value is null.
            hero.UpdatedTimeUtc = brHero.Content.PublicationDate == null ? (DateTime?)null : (brHero.Content.PublicationDate.Updated ?? brHero.Content.PublicationDate.Published);
            hero.Source = brHero.Content.Source.SourceName;
            hero.ContentId = BedrockUtils.GetContentId(brHero.Destination, EntityType.Article);

            return hero;
        }

        protected override object ParseResponseString(string data)
        {
            HeroModel ret = null;

            var clusterGroup = BedrockUtils.ClusterGroupTransform(data);

            if (clusterGroup != null)
            {
                foreach (ClusterView cluster in clusterGroup.Clusters)
                {
                    // Only the first cluster that is a hero and passes validation is used; later
                    // hero clusters are ignored.
                    if (cluster.ClusterType == ClusterTypeView.Hero && ModelValidations.ValidateHero(cluster.Hero))
                    {
                        ret = GetEntity(cluster.Hero);
                        break;
                    }
                }
            }
            // Null when the transform yields no cluster group or no cluster holds a valid hero.
            return ret;
        }
    }
}

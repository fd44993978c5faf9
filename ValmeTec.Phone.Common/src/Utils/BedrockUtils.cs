/*
 * Turns Bedrock-style JSON payloads and URLs into view models. ClusterGroupTransform walks a
 * clusters array and builds entity-list or hero clusters. It hands source, publication-date and
 * image parsing to private helpers that accept missing tokens. ParseAdData instead hands its
 * adsData object to Json.NET with BedrockDataPropertyBasedTypeConverter. GetBREntityType and
 * GetContentId work as a pair: the entity type read from a destination URL decides whether the
 * contentId or pageId query value is pulled out through the two shared compiled regexes. The image
 * lookup methods return the first image of a requested type that has a URL.
 */
namespace ValmeTec.Phone.Common.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using ValmeTec.Client.Types.ClusterGroupJson;
    using ValmeTec.Client.Types.CommonJson;
    using ValmeTec.Phone.Common.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Platform.Utilities;

    /// <summary>
    /// The utility class for Bedrock
    /// </summary>
    public class BedrockUtils
    {
        /// <summary>
        /// Shared, compiled and case-insensitive. The greedy leading .* makes the match take the
        /// last contentId= in the string, and the group stops at the next &amp; or at the end. For
        /// "/a?contentId=AA2LAjw&amp;x=1", group 1 is "AA2LAjw".
        /// </summary>
        private static Regex ContentIdRegex = new Regex(".*contentId=([^&]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Same pattern for pageId: "/notifications/card?pageId=aaxbtae" yields "aaxbtae".
        /// </summary>
        private static Regex PageIdRegex = new Regex(".*pageId=([^&]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Gets the entity type.
        /// </summary>
        /// <param name="destinationUrl">The destination URL.</param>
        /// <returns>The entity type</returns>
        public static EntityType GetBREntityType(string destinationUrl)
        {
            // The checks are ordinal and case-sensitive and run in the order article, video,
            // slideshow, so a URL holding more than one marker gets the first match. A null URL
            // throws NullReferenceException.
            if (destinationUrl.Contains("entitytype=article"))
            {
                return EntityType.Article;
            }

            if (destinationUrl.Contains("entitytype=video"))
            {
                return EntityType.Video;
            }

            if (destinationUrl.Contains("entitytype=slideshow"))
            {
                return EntityType.Slideshow;
            }

            return EntityType.Unknown;
        }

        /// <summary>
        /// Grep content id from url.
        /// </summary>
        /// <param name="destinationUrl"> url to grep from. </param>
        /// <param name="type">entity type</param>
        /// <returns>Returns contentId.</returns>
        public static string GetContentId(string destinationUrl, EntityType type)
        {
            // Sample url: /News/NewsDetails/letters?contentId=AA2LAjw
            // Sample url: /notifications/card?pageId=aaxbtae
            switch (type)
            {
                // Articles and videos are identified by contentId and slideshows by pageId.
                // Unknown and any other type give an empty string without looking at the URL.
                case EntityType.Article:
                case EntityType.Video:
                    return GrepContentId(destinationUrl);
                case EntityType.Slideshow:
                    return GrepPageId(destinationUrl);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Prase ClusterGroupData to ClusterGroupView
        /// </summary>
        /// <param name="data"> ClusterGroupData.</param>
        /// <returns>ClusterGroupView</returns>
        public static ClusterGroupView ClusterGroupTransform(string data)
        {
            ClusterGroupView clusterGroupTranformed = new ClusterGroupView();
            JObject parsed = JsonNet.Parse(data);
            // The payload must hold a clusters array. If it is missing, the JArray cast yields
            // null and the foreach throws.
            JArray clusters = (JArray)parsed["clusters"];
            foreach (JToken cluster in clusters)
            {
                var type = (string)cluster["type"];
                ClusterView clusterTMP = null;
                // Type names match case-insensitively, so "entitylist" and "HERO" both work. Any
                // other type leaves clusterTMP null, and that null still reaches AddCluster below.
                if (string.Compare(type, "EntityList", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    var entityListValue = cluster["entityList"];
                    var tranformedEntityList = new EntityListView(
                        (string)entityListValue["categoryName"],
                        (string)entityListValue["collectionId"],
                        (string)null,
                        null);

                    // Each entity needs a content object, because source, publicationDate and
                    // headline are read through it. Source, publicationDate and image may be
                    // missing, since the helpers return null or an empty list for a null token.
                    foreach (var tmp in (JArray)entityListValue["entities"])
                    {
                        SourceView sourceViewTmp = ParseSourceView(tmp["content"]["source"]);
                        PublicationDateView publicationDateView = ParsePublicationDateView(tmp["content"]["publicationDate"]);
                        ContentDescriptorView contentDescriptorViewTmp = new ContentDescriptorView(
                            (string)tmp["content"]["headline"],
                            (string)null,
                            (string)null,
                            sourceViewTmp,
                            publicationDateView);

                        // set HtmlDecode for the headline.
                        contentDescriptorViewTmp.Headline = WebUtility.HtmlDecode(contentDescriptorViewTmp.Headline);

                        // Never null, so images.ToArray below works even when the entity has no
                        // image.
                        List<ImageView> images = ParseImageList(tmp["image"]);

                        // With no image object, both texts default to an empty string. With an
                        // image that lacks altText or caption, the cast yields null instead.
                        string altText = tmp["image"] != null ? (string)tmp["image"]["altText"] : "";
                        string caption = tmp["image"] != null ? (string)tmp["image"]["caption"] : "";
                        var imageDescriptor = new ImageDescriptorView(
                            (Uri)null,
                            0,
                            0,
                            (string)null,
                            altText,
                            caption,
                            images.ToArray());

                        var entityViewTmp = new EntityView(
                            imageDescriptor,
                            contentDescriptorViewTmp,
                            (string)tmp["destination"],
                            (string)null,
                            (string)null,
                            null);

                        tranformedEntityList.Add(entityViewTmp);
                    }

                    // Stamped with the local time of the transformation, not a time taken from the
                    // payload.
                    clusterTMP = new ClusterView(tranformedEntityList, DateTime.Now);
                }
                else if (string.Compare(type, "Hero", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    var hero = cluster["hero"];

                    HeaderFont headerFont;
                    // TryParse is case-sensitive here, and a missing or unknown headerFont or
                    // anchorPoint leaves the enum's zero value. heroImage itself is required, as
                    // is the image object read for attribution and altText below.
                    Enum.TryParse<HeaderFont>((string)hero["heroImage"]["headerFont"], out headerFont);
                    AnchorPoint anchorPoint;
                    Enum.TryParse<AnchorPoint>((string)hero["heroImage"]["anchorPoint"], out anchorPoint);

                    JToken heroImg = hero["heroImage"];
                    List<ImageView> heroImage = ParseImageList(heroImg["image"]);
                    SourceView heroSourceViewTmp = ParseSourceView(hero["content"]["source"]);
                    PublicationDateView heroPublicationDateView = ParsePublicationDateView(hero["content"]["publicationDate"]);
                    var heroContentDescriptorViewTmp = new ContentDescriptorView(
                        (string)hero["content"]["headline"],
                        (string)null,
                        (string)null,
                        heroSourceViewTmp,
                        heroPublicationDateView);

                    var heroViewTmp = new HeroView(
                        new HeroImageView(
                            new ImageDescriptorView((Uri)null, 0, 0, (string)heroImg["image"]["attribution"], (string)heroImg["image"]["altText"], heroImage.ToArray()),
                            anchorPoint,
                            headerFont),
                        heroContentDescriptorViewTmp,
                        (string)hero["destination"],
                        (string)hero["template"],
                        (string)null,
                        (string)null);

                    clusterTMP = new ClusterView(heroViewTmp, DateTime.Now);
                }

                // Clusters are added in the order of the input array.
                clusterGroupTranformed.AddCluster(clusterTMP);
            }

            return clusterGroupTranformed;
        }

        /// <summary>
        /// Parse a SourceView structure from raw JSON data.
        /// </summary>
        /// <param name="contentSource">A JSON segment to be parsed.</param>
        /// <returns>A SourceView if the source data can be extracted, otherwise, nulls.</returns>
        private static SourceView ParseSourceView(JToken contentSource)
        {
            SourceView retVal = null;

            // A null token, meaning the source property was absent, gives null rather than an
            // empty SourceView.
            if (contentSource != null)
            {
                Uri faviconUrl = null;
                if (contentSource["favicon"] != null)
                {
                    // RelativeOrAbsolute accepts both "/icons/a.ico" and full URLs. A string that
                    // is neither throws UriFormatException.
                    faviconUrl = new Uri((string)contentSource["favicon"], UriKind.RelativeOrAbsolute);
                }

                retVal = new SourceView((string)contentSource["name"], faviconUrl);
            }

            return retVal;
        }

        /// <summary>
        /// Parse a PublicationDateView from a raw Json segment.
        /// </summary>
        /// <param name="publicationDate">A JSON segment to be parsed.</param>
        /// <returns>A PublicationDateView if the publication date data can be extracted, otherwise, null.</returns>
        private static PublicationDateView ParsePublicationDateView(JToken publicationDate)
        {
            PublicationDateView retVal = null;

            if (publicationDate != null)
            {
                // Returns null unless publicationDate.published exists.
                JToken pubDate = publicationDate["published"];
                if (pubDate != null)
                {
                    // utctime is a decimal string of Windows file time, counted in 100-nanosecond
                    // ticks since the file-time epoch and parsed with the current culture;
                    // "864000000000" is one day past that epoch. A missing utctime converts to 0,
                    // the epoch itself, and a negative value throws.
                    retVal = new PublicationDateView(
                        DateTime.FromFileTimeUtc(Convert.ToInt64((string)pubDate["utctime"], CultureInfo.CurrentCulture)),
                        null);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Parse an ImageView list from a raw Json segment.
        /// </summary>
        /// <param name="imageToken">A JSON segment to be parsed.</param>
        /// <returns>An ImageView list if the image data can be extracted, otherwise, null.</returns>
        private static List<ImageView> ParseImageList(JToken imageToken)
        {
            // Starts empty and is returned even when the token or its images array is missing, so
            // callers never receive null.
            var retVal = new List<ImageView>();

            if (imageToken != null && imageToken["images"] != null)
            {
                var images = (JArray)imageToken["images"];

                foreach (JToken image in images)
                {
                    // Each image must have url, width, height and name. A missing width or height
                    // fails the int cast, and a relative url fails new Uri, which accepts only
                    // absolute strings.
                    string url = (string)image["url"];
                    int width = (int)image["width"];
                    int height = (int)image["height"];
                    string name = (string)image["name"];

                    int? horizontalFocus = null;
                    int? verticalFocus = null;
                    // The focal point is used only when heroFocalPoint has children, so an empty
                    // object leaves both coordinates null.
                    if (image["heroFocalPoint"] != null && image["heroFocalPoint"].HasValues)
                    {
                        horizontalFocus = (int)image["heroFocalPoint"]["x"];
                        verticalFocus = (int)image["heroFocalPoint"]["y"];
                    }

                    // Names map case-insensitively onto ImageTypeView. An unknown name throws
                    // ArgumentException, which propagates out of ClusterGroupTransform.
                    var imageName = (ImageTypeView)Enum.Parse(typeof(ImageTypeView), name, true);
                    retVal.Add(new ImageView(imageName, new Uri(url), width, height, horizontalFocus, verticalFocus));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Parse Ad Data.
        /// </summary>
        /// <param name="data"> The raw data </param>
        /// <returns> AdsData </returns>
        public static AdsData ParseAdData(string data)
        {
            // NOTE: payload should be a json string
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            JObject parsed = JsonNet.Parse(data);
            var jAdsData = (JObject)parsed["adsData"];

            // Null or blank data and a payload without adsData both give null.
            if (jAdsData == null)
            {
                return null;
            }

            // The adsData object is re-serialized and then deserialized with the property-based
            // converter, which applies only to members typed exactly as object. It reads and
            // removes their __type value and rewrites "Name:#Namespace" to
            // "Namespace.Name,Platform.Models". If that type cannot be built, it falls back to the
            // raw JObject.
            var result = JsonNet.Deserialize<AdsData>(
                jAdsData.ToString(),
                JsonNet.CreateSettingsFromConverter(new BedrockDataPropertyBasedTypeConverter()));

            return result;
        }

        /// <summary>
        /// Get Size of the image.
        /// </summary>
        /// <param name="imageSet"> imageSet value. </param>
        /// <param name="type">The image tyep.</param>
        /// <returns>string value of image size.</returns>
        public static ImageView GetImageSize(ImageDescriptorView imageSet, ImageTypeView type)
        {
            if (imageSet == null || imageSet.Images == null)
            {
                return null;
            }

            // Returns the first image whose Name equals the requested type and whose Url is set,
            // or null when none matches. GetImageSizeObj below returns the same value.
            ImageView retImage = imageSet.Images.FirstOrDefault(img => img.Name == type && img.Url != null);

            if (retImage == null)
            {
                return null;
            }
            else
            {
                return retImage;
            }
        }

        /// <summary>
        /// Get Image url.
        /// </summary>
        /// <param name="imageSet"> imageSet value. </param>
        /// <param name="type">The image tyep.</param>
        /// <returns>string value of image size.</returns>
        public static string GetImageSizeUrl(ImageDescriptorView imageSet, ImageTypeView type)
        {
            if (imageSet == null || imageSet.Images == null)
            {
                return null;
            }

            ImageView retImage = imageSet.Images.FirstOrDefault(img => img.Name == type && img.Url != null);

            if (retImage == null)
            {
                return null;
            }
            else
            {
                // AbsoluteUri needs an absolute Uri. Images built by ParseImageList always have
                // one, because new Uri(string) rejects relative strings.
                return retImage.Url.AbsoluteUri;
            }
        }

        /// <summary>
        /// Get Size of the image.
        /// </summary>
        /// <param name="imageSet"> imageSet value. </param>
        /// <param name="type"> The image tyep. </param>
        /// <returns> string value of image size. </returns>
        public static ImageView GetImageSizeObj(ImageDescriptorView imageSet, ImageTypeView type)
        {
            if (imageSet == null || imageSet.Images == null)
            {
                return null;
            }

            return imageSet.Images.FirstOrDefault(img => img.Name == type && img.Url != null);
        }

        private static string GrepContentId(string destinationUrl)
        {
            // A null or non-matching URL gives an empty string. Otherwise the result is group 1 of
            // the match, which may itself be empty, as for "?contentId=&x".
            return destinationUrl != null && ContentIdRegex.IsMatch(destinationUrl) ? ContentIdRegex.Match(destinationUrl).Groups[1].Value : string.Empty;
        }

        private static string GrepPageId(string destinationUrl)
        {
            // Same rule as GrepContentId, using pageId.
            return destinationUrl != null && PageIdRegex.IsMatch(destinationUrl) ? PageIdRegex.Match(destinationUrl).Groups[1].Value : string.Empty;
        }
    }
}

/*
 * Looks up one video by id and turns the catalog's XML reply into a VideoInfo. GetVideoInfo picks
 * a catalog endpoint, appends the id, downloads through the RSSFeed query service and hands the
 * parsed root element to ParseVideoXml. ParseVideoXml reads the metadata and asks FindBestSize for
 * a playable file URI, and GetVideoUrl keeps only that URI. Network, parsing and missing-element
 * failures all end in a null result, not an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ValmeTec.Phone.Controls;

namespace ValmeTec.Phone.Common.Providers.BedrockProviders
{
    /// <summary>
    /// Takes a video id and retrieves the corresponding video from the QueryService.
    /// </summary>
    public sealed class VideoProvider : IVideoProvider
    {
        private string id;
        /// <summary>
        /// Used when the VideoCatalogEndpoints list is empty or the chosen entry is null; the id is
        /// appended directly, so every endpoint must end ready to take it.
        /// </summary>
        private const string DefaultVideoUrl = "http://edge1.catalog.video.msn.com/videobyuuid.aspx?uuid=";

        private static Platform.Logging.ILoggingService classLogger = ApplicationService.Container.Resolve<Platform.Logging.ILoggingService, System.Type>(typeof(VideoProvider));

        public VideoProvider(string id)
        {
            this.id = id;
        }

        public async Task<VideoInfo> GetVideoInfo()
        {
            try
            {
                var videoEndpoint = DefaultVideoUrl;
                var configList = Platform.Configuration.ConfigurationManager.Custom.GetList("VideoCatalogEndpoints");
                if (configList.Count > 0)
                {
                    Random random = new Random();
                    // Next() is never negative, so the modulo always gives a valid index; for
                    // example 7 with three endpoints picks index 1.
                    int randomIndex = random.Next();
                    var pick = configList[randomIndex % configList.Count];
                    if (pick != null)
                    {
                        // An entry of another configuration type makes this cast throw, which the
                        // catch below turns into a null result.
                        videoEndpoint = ((Platform.Configuration.StringConfigurationItem)pick).Value;
                    }
                }
                var queryName = "RSSFeed";
                var queryService = new Platform.QueryService(queryName);
                var queryParams = new Dictionary<string, string>();
                var queryUrl = videoEndpoint + this.id;
                queryParams.Add("url", queryUrl);
                var response = await queryService.DownloadDataAsync(queryParams, null, null, new Platform.DataServices.QueryServiceOptions());
                // Anything short of a successful response with a body falls through to the null
                // return without logging.
                if (response != null && !response.ResponseFailed && response.DataString != null)
                {
                    return ParseVideoXml(XElement.Parse(response.DataString));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the download, XElement.Parse or ParseVideoXml are logged at info
                // level and swallowed.
                classLogger.LogInfo(ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Title, source with friendlyName, providerId, durationSecs, tags and videoFiles must all
        /// be present, or a NullReferenceException reaches the catch in GetVideoInfo; only the
        /// category, taken from the first VideoType tag, may be missing.
        /// </summary>
        private static VideoInfo ParseVideoXml(XElement videoXml)
        {
            var ns = videoXml.GetDefaultNamespace();
            var videoFiles = videoXml.Element(ns + "videoFiles");
            var category = videoXml.Element(ns + "tags").Elements(ns + "tag")
                              .Where(a => a.Attribute("namespace").Value == "VideoType")
                              .FirstOrDefault();

            int duration;
            // An unparseable duration leaves the value at 0 instead of failing.
            int.TryParse(videoXml.Element(ns + "durationSecs").Value, out duration);

            VideoInfo videoInfo = new VideoInfo()
            {
                Title = videoXml.Element(ns + "title").Value,
                Partner = videoXml.Element(ns + "source").Attribute("friendlyName").Value,
                Publisher = videoXml.Element(ns + "providerId").Value,
                Category = category != null ? category.Value : null,
                VideoSourceUrl = FindBestSize(videoFiles, ns),
                DurationInSeconds = duration
            };

            return videoInfo;
        }

        private static string FindBestSize(XElement videoFiles, XNamespace nameSpace)
        {
            // Codes are tried in this order; within a code the first matching videoFile in
            // document order wins, and null comes back when none of the four appears.
            var formatOrder = new string[] { "102", "103", "104", "101"};

            foreach (var formatCode in formatOrder)
            {
                var formatVideos = videoFiles.Elements(nameSpace + "videoFile")
                    .Where(video => video.Attributes("formatCode").Any(att => att.Value == formatCode));

                if (formatVideos.Any())
                {
                    var video = formatVideos.First();
                    return video.Element(nameSpace + "uri").Value;
                }
            }

            return null;
        }

        public async Task<string> GetVideoUrl()
        {
            VideoInfo videoInfo = await GetVideoInfo();

            return (videoInfo == null) ? null : videoInfo.VideoSourceUrl;
        }
    }
}

/*
 * Turns a video id into playable details, records an instrumentation event, and then passes the
 * source URL to the base launcher. The logger is resolved once from the application container for
 * the whole type. If no video info comes back, or its source URL is blank, the error is logged and
 * nothing is launched.
 */
using System;
using System.Collections.Generic;
using ValmeTec.Phone.Common.Providers.BedrockProviders;
using Platform.Logging;

namespace ValmeTec.Phone.Common
{
    public sealed class ProcessedLauncherService :LauncherService
    {
        private static ILoggingService logger = ApplicationService.Container.Resolve<ILoggingService, Type>(typeof(ProcessedLauncherService));

        /// <summary>
        /// The first parameter is a video id here, not a URL, and instrumentation runs before the
        /// player opens.
        /// </summary>
        public async override void LaunchVideo(string id, string context = null)
        {
            var videoProvider = new VideoProvider(id);
            var video = await videoProvider.GetVideoInfo();
            if (video != null && !string.IsNullOrWhiteSpace(video.VideoSourceUrl))
            {
                InstrumentationVideoOpened(video, context);
                base.LaunchVideo(video.VideoSourceUrl, context);
            }
            else
            {
                logger.LogError(string.Format("video did not contain correct VideoInfo"));
            }
        }

        private void InstrumentationVideoOpened(Phone.Controls.VideoInfo video, string context)
        {
            // Maps the raw context to a reporting name: "RT_VideoFeed" becomes "VideosPanel",
            // "RT_News" or "rt_News" becomes "NewsCategory" (the three-character prefix is removed
            // and "Category" appended), and any other value passes unchanged.
            if (string.IsNullOrWhiteSpace(context))
            {
                context = "EmptyContext";
                logger.LogError(string.Format("EmptyContext, video should always contain a context"));
            }
            else if (context.StartsWith("RT_Video"))
            {
                context = "VideosPanel";
            }
            else if (context.ToLower().StartsWith("rt_"))
            {
                context = string.Format("{0}{1}", context.Remove(0, 3), "Category");
            }

            var dict = new Dictionary<string, string>
            {
                {"Title", video.Title},
                {"Partner", video.Partner},
                {"Publisher", video.Publisher},
                {"Category", video.Category},
                {"Source", video.VideoSourceUrl},
                {"DurationInSeconds", video.DurationInSeconds.ToString()}
            };

            ApplicationService.InstrumentationService.LogUserActionWithAttributes(
                context: context,
                element: "Video",
                attributes: dict);
        }
    }
}

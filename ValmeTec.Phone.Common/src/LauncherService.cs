/*
 * Opens the platform media player or web browser for an absolute URL string, and each method does
 * nothing when the URL is null or empty. Both methods are virtual, so a subclass can resolve its
 * input first and then call these with a real URL.
 */
using System;
using Microsoft.Phone.Tasks;

namespace ValmeTec.Phone.Common
{
    public class LauncherService : ILauncherService
    {
        public virtual void LaunchVideo(string url, string context = null)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // A relative or malformed URL makes the Uri constructor throw before anything is
                // shown.
                var mediaPlayerLauncher = new MediaPlayerLauncher
                {
                    Media = new Uri(url, UriKind.Absolute),
                    Location = MediaLocationType.Data,
                    Controls = MediaPlaybackControls.Pause | MediaPlaybackControls.Stop |
                               MediaPlaybackControls.All,
                    Orientation = MediaPlayerOrientation.Landscape
                };
                mediaPlayerLauncher.Show();
            }
        }

        public virtual void LaunchWebBrowser(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                var webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(url, UriKind.Absolute);
                webBrowserTask.Show();
            }
        }
    }
}

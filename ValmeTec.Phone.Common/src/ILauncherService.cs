/*
 * Opens external content: a video by URL with an optional context string, or a web page in the
 * browser.
 */
namespace ValmeTec.Phone.Common
{
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Tasks;
    using ValmeTec.Phone.Common.Utils;
    using Platform.Instrumentation;

    public interface ILauncherService
    {
        void LaunchVideo(string url, string context = null);
        void LaunchWebBrowser(string url);
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Practices.Mobile.ContainerModel;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.ViewModels;

namespace PhoneTests
{
    /// <summary>
    /// 009 started by the news app as the host launches it, with a packaged configuration whose data
    /// sources point at the content server (tests/data/common).
    /// </summary>
    public static class CommonApp
    {
        static readonly Lazy<Container> started = new Lazy<Container>(Start);

        /// <summary>The application container, once the app has started.</summary>
        public static Container Container => started.Value;

        static Container Start()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            MakeConfiguration.MakeZip(Path.Combine(AppContext.BaseDirectory, "data", "common", "configuration"),
                Path.Combine(AppContext.BaseDirectory, "Configuration", "Configuration.zip"), TestPhone.Url(""));
            TestPhone.LayFoundLocation();
            TestPhone.Launch();
            return ApplicationService.GetApplicationContainer();
        }

        /// <summary>The page the app's frame shows.</summary>
        public static string CurrentPage => ((PhoneApplicationFrame)Application.Current.RootVisual).Source.OriginalString;

        /// <summary>Waits until the panel has left Loading (its loads run without being awaited).</summary>
        public static PanelState Settled(PanelBase panel)
        {
            WaitFor(() => panel.State != PanelState.Loading);
            return panel.State;
        }

        /// <summary>Waits until the page has left Loading.</summary>
        public static PageState Settled(PageBase page)
        {
            WaitFor(() => page.State != PageState.Loading);
            return page.State;
        }

        /// <summary>A setting as the phone keeps it (null when there is none).</summary>
        public static object Setting(string key) =>
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Contains(key) ? System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[key] : null;

        public static void WaitFor(Func<bool> done)
        {
            for (int waited = 0; !done() && waited < 200; waited++)
                Thread.Sleep(50);
        }
    }
}

using System;
using System.Diagnostics;
using Process = Platform.Process;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Platform;
using Platform.Configuration;

namespace PhoneTests
{
    /// <summary>
    /// Platform started as the news app starts it (OnInitialize with the packaged configuration),
    /// in this process or, for a start that must see an earlier one, in a process of its own.
    /// </summary>
    public static class PlatformStart
    {
        static readonly Lazy<string> inProcess = new Lazy<string>(() =>
        {
            Package(TestData("configuration"));
            TestPhone.LayFoundLocation();
            string configuration = Start("en-US", TestPhone.Url(""));
            // The work Platform does a few seconds after its start ends with the version check's
            // prompt; waiting for it keeps a test's network switch out of that work.
            updatePrompt.Task.Wait(TimeSpan.FromSeconds(30));
            return configuration;
        });

        static readonly TaskCompletionSource<PlatformUIEvent> updatePrompt = new TaskCompletionSource<PlatformUIEvent>();

        /// <summary>The update prompt Platform asked the app to show, as the app's handler sees it.</summary>
        public static Task<PlatformUIEvent> UpdatePrompt => updatePrompt.Task;

        /// <summary>Platform in the tests' own process, with the test configuration, in market en-us.</summary>
        public static string InProcess => inProcess.Value;

        /// <summary>A configuration source, packaged as the app's Configuration/Configuration.zip.</summary>
        public static void Package(string sourceFolder)
        {
            MakeConfiguration.MakeZip(sourceFolder, Path.Combine(AppContext.BaseDirectory, "Configuration", "Configuration.zip"), TestPhone.Url(""));
        }

        public static string TestData(string path) => Path.Combine(AppContext.BaseDirectory, "data", "platform", path);

        static string Start(string culture, string server)
        {
            Process.RegisterPlatformUIEventHandler("show_version_update_UI", (name, value) => updatePrompt.TrySetResult(value));
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
            Process.Instance.OnInitialize().AsTask().Wait();
            return ConfigurationManager.Custom.GetString("ConfigurationName");
        }

        /// <summary>
        /// Starts Platform in a process of its own with the phone's store in storeFolder, as the phone
        /// starts the app; with waitForUpdate, waits for the configuration update it downloads after
        /// starting; then suspends it, as the phone closes the app. Returns what the start printed.
        /// </summary>
        public static string InProcessOfItsOwn(string storeFolder, string culture, bool waitForUpdate = false)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in new[] { Path.Combine(AppContext.BaseDirectory, "Platform.Tests.dll"), storeFolder, culture, TestPhone.Url(""), waitForUpdate.ToString() })
                start.ArgumentList.Add(argument);
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>The program of a start in a process of its own: STORE CULTURE SERVER WAIT_FOR_UPDATE.</summary>
        public static int Main(string[] args)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", args[0]);
            Console.WriteLine("configuration: " + Start(args[1], args[2]));
            Console.WriteLine("market: " + Platform.Globalization.Marketization.GetCurrentMarket());
            Console.WriteLine("loaded: " + ConfigurationManager.Instance.CurrentConfigurationFolderName);
            if (bool.Parse(args[3]))
                for (int waited = 0; !ConfigurationManager.HasPendingUpdate && waited < 30; waited++)
                    Thread.Sleep(1000);
            Console.WriteLine("pending update: " + ConfigurationManager.HasPendingUpdate);
            Process.Instance.OnSuspend();
            return 0;
        }
    }
}

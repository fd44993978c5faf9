// The phone's part, played by a console program: it pins tiles, lays the settings an absent
// foreground app leaves, runs an app's scheduled agent as the phone's scheduler does, and prints
// what the phone would show. Each run is one process, as each app or agent run is on the phone.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Windows.Phone.System.UserProfile;

namespace PhoneHost
{
    public static class Program
    {
        /// <summary>What the phone gives a periodic agent before it ends it.</summary>
        static readonly TimeSpan AgentTimeLimit = TimeSpan.FromSeconds(25);

        const string Usage = @"usage: PhoneHost [--app NAME] COMMAND
  reset               remove the app's isolated store: settings, tiles and files
  pin URI [TITLE]     pin a secondary tile that opens URI
  set KEY VALUE       lay a setting: true/false as a bool, a JSON object as a string map, else a string
  set KEY JSON TYPE   lay a setting of the type named TYPE (""Namespace.Type, Assembly"") read from JSON
  put PATH URL        lay a file in the app's store, with the content read from URL
  position LAT,LON    lay the position the phone's GPS reports ('position none': no position)
  lock-screen         make the app the lock screen's provider, and print the lock screen
  network on|off      turn the phone's network on or off (kept for the app, as airplane mode is)
  run-agent ASSEMBLY  run the scheduled agent in ASSEMBLY until it calls NotifyComplete, then print
  run-example ASSEMBLY [ARGS]  run the program in ASSEMBLY as the app, then print the settings
  tiles               print every tile
  settings            print every setting
  launch [URI]        start the app at its start page (or at URI, as its tile or toast does), print
                      the screen, then run commands read one a line, printing the screen after each:
                        tap TEXT    tap the app-bar button or menu item of that text
                        select N    swipe to item N of the page's pivot (its panel N)
                        open N      tap item N of the list shown (of a grouped list, counted
                                    across its groups); in a list that picks items, pick or drop it
                        type TEXT   type TEXT into the page's search box
                        toggle N    flip permission toggle N of the settings page
                        button N    press button N of the message box shown (waits for one)
                        toast TITLE|MESSAGE|PARAM  a toast comes to the running app
                        tap toast   tap the toast the app shows
                        back        press Back (at the first page it closes the app)
                        deactivate, activate, close, show";

        public static int Main(string[] args)
        {
            if (args.Length > 1 && args[0] == "--app")
            {
                // Each app has an isolated store of its own on the phone.
                string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(data, "PhoneHost", args[1]));
                // And its own package: the files installed with it, beside the host under apps/NAME.
                string package = Path.Combine(AppContext.BaseDirectory, "apps", args[1]);
                if (Directory.Exists(package))
                {
                    Microsoft.Phone.PhoneStore.PackageFolder = package;
                    Directory.SetCurrentDirectory(package);
                }
                args = args.Skip(2).ToArray();
            }
            // A phone always has a region and language; en-US where this machine names none.
            if (CultureInfo.CurrentCulture.Name.Length == 0)
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output, TextReader input = null)
        {
            switch (args.FirstOrDefault())
            {
                case "reset" when args.Length == 1:
                    IsolatedStorageFile.GetUserStoreForApplication().Remove();
                    IsolatedStorageSettings.ApplicationSettings.Reload();
                    ShellTile.Reload();
                    return 0;
                case "pin" when args.Length >= 2:
                    ShellTile.Create(new Uri(args[1], UriKind.RelativeOrAbsolute), new FlipTileData { Title = args.ElementAtOrDefault(2) });
                    return 0;
                case "set" when args.Length == 3:
                    IsolatedStorageSettings.ApplicationSettings[args[1]] = ParseValue(args[2]);
                    IsolatedStorageSettings.ApplicationSettings.Save();
                    return 0;
                case "set" when args.Length == 4:
                    IsolatedStorageSettings.ApplicationSettings[args[1]] = JsonConvert.DeserializeObject(args[2], Type.GetType(args[3], true));
                    IsolatedStorageSettings.ApplicationSettings.Save();
                    return 0;
                case "put" when args.Length == 3:
                    byte[] content;
                    using (HttpClient client = new HttpClient())
                        content = client.GetByteArrayAsync(args[2]).Result;
                    using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    using (Stream file = store.OpenFile(args[1], FileMode.Create, FileAccess.Write))
                        file.Write(content, 0, content.Length);
                    return 0;
                case "position" when args.Length == 2:
                    double[] position = args[1] == "none" ? null : args[1].Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
                    GeoCoordinateWatcher.DevicePosition = position == null ? null : new GeoCoordinate(position[0], position[1]);
                    return 0;
                case "lock-screen" when args.Length == 1:
                    LockScreenState lockScreen = LockScreen.State;
                    lockScreen.Provider = true;
                    LockScreen.State = lockScreen;
                    PrintLockScreen(output);
                    return 0;
                case "network" when args.Length == 2 && (args[1] == "on" || args[1] == "off"):
                    DeviceNetworkInformation.SetNetworkSwitch(args[1] == "on");
                    return 0;
                case "run-agent" when args.Length == 2:
                    int result = RunAgent(args[1], output);
                    PrintTiles(output);
                    PrintLockScreen(output);
                    PrintSettings(output);
                    return result;
                case "run-example" when args.Length >= 2:
                    int exitCode = RunExample(args[1], args.Skip(2).ToArray(), output);
                    PrintSettings(output);
                    return exitCode;
                case "launch" when args.Length <= 2:
                    return AppSession.Run(args.ElementAtOrDefault(1), input ?? Console.In, output);
                case "tiles" when args.Length == 1:
                    PrintTiles(output);
                    return 0;
                case "settings" when args.Length == 1:
                    PrintSettings(output);
                    return 0;
                default:
                    output.WriteLine(Usage);
                    return 2;
            }
        }

        static object ParseValue(string text)
        {
            bool flag;
            if (bool.TryParse(text, out flag))
                return flag;
            if (text.TrimStart().StartsWith("{"))
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
            return text;
        }

        static int RunAgent(string assemblyName, TextWriter output)
        {
            // The phone runs the agent type that the app's manifest names, whereas here the
            // assembly must hold exactly one concrete ScheduledTaskAgent subclass, and Single
            // throws when it holds none or several.
            Type agentType = Assembly.Load(new AssemblyName(assemblyName)).GetTypes()
                .Single(type => typeof(ScheduledTaskAgent).IsAssignableFrom(type) && !type.IsAbstract);
            if (Application.Current == null)
                new Application();
            // The phone gives every app the folder its tiles and lock screen read pictures from.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory("Shared/ShellContent");
            ScheduledTaskAgent agent = (ScheduledTaskAgent)Activator.CreateInstance(agentType);
            Exception failure;
            // The agent gets a new ScheduledTask named after its own type, where the phone passes
            // the PeriodicTask or ResourceIntensiveTask the app added to ScheduledActionService
            // under the name the app chose.
            bool completed = agent.Invoke(new ScheduledTask { Name = agentType.FullName }, AgentTimeLimit, out failure);
            // The phone keeps the settings when the agent's process ends.
            IsolatedStorageSettings.ApplicationSettings.Save();
            if (completed)
                output.WriteLine("agent {0}: completed", agentType.FullName);
            else if (failure != null)
                output.WriteLine("agent {0}: ended by an unhandled exception: {1}", agentType.FullName, failure);
            else
                output.WriteLine("agent {0}: did not call NotifyComplete within {1} s", agentType.FullName, AgentTimeLimit.TotalSeconds);
            return completed ? 0 : 1;
        }

        /// <summary>A library's example program, run in this process as the app whose store it uses.</summary>
        static int RunExample(string assemblyName, string[] arguments, TextWriter output)
        {
            if (Application.Current == null)
                new Application();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                object exitCode = Assembly.Load(new AssemblyName(assemblyName)).EntryPoint.Invoke(null, new object[] { arguments });
                return exitCode is int code ? code : 0;
            }
            finally
            {
                // The phone keeps the settings when the app's process ends.
                IsolatedStorageSettings.ApplicationSettings.Save();
                Console.SetOut(console);
            }
        }

        static void PrintTiles(TextWriter output)
        {
            int number = 0;
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                output.WriteLine("tile {0}: {1} ({2})", ++number, tile.NavigationUri, tile.Data?.GetType().Name ?? "no data");
                if (tile.Data == null)
                    continue;
                foreach (PropertyInfo property in tile.Data.GetType().GetProperties())
                {
                    object value = property.GetValue(tile.Data);
                    if (value is IEnumerable<Uri> uris)
                        foreach (Uri uri in uris)
                            output.WriteLine("  {0}: {1}", property.Name, DescribeImage(uri));
                    else if (value != null)
                        output.WriteLine("  {0}: {1}", property.Name, value is Uri uri ? DescribeImage(uri) : value);
                }
            }
        }

        static void PrintLockScreen(TextWriter output)
        {
            if (LockScreenManager.IsProvidedByCurrentApplication)
                output.WriteLine("lock screen: {0}", DescribeImage(LockScreen.GetImageUri()));
        }

        /// <summary>
        /// An image in the app's store (isostore: or ms-appdata:///Local) with its size in pixels
        /// and bytes.
        /// </summary>
        static string DescribeImage(Uri uri)
        {
            const string scheme = "isostore:", local = "ms-appdata:///Local";
            string text = uri.OriginalString;
            if (!text.StartsWith(scheme) && !text.StartsWith(local))
                return text;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string path = text.Substring(text.StartsWith(scheme) ? scheme.Length : local.Length);
                if (!store.FileExists(path))
                    return text + " (missing)";
                using (Stream file = store.OpenFile(path, FileMode.Open, FileAccess.Read))
                {
                    long length = file.Length;
                    BitmapImage image = new BitmapImage();
                    try { image.SetSource(file); }
                    catch (Exception) { }
                    return string.Format("{0} ({1}x{2}, {3} bytes)", text, image.PixelWidth, image.PixelHeight, length);
                }
            }
        }

        static void PrintSettings(TextWriter output)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            foreach (string key in settings.Keys.OrderBy(key => key, StringComparer.Ordinal))
            {
                object value = settings[key];
                output.WriteLine("setting {0}: {1}", key, value == null || value is string || value.GetType().IsPrimitive ? value : value.GetType().Name);
            }
        }
    }
}

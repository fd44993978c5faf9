using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

// The phone's state (settings, tiles, the store) is one per process, as on the phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhoneTests
{
    /// <summary>
    /// The phone host and the content server for the tests: the host's commands run in this
    /// process (or in a process of their own), against test data from tests/data on a free port.
    /// </summary>
    public static class TestPhone
    {
        static readonly Lazy<ContentServer.ContentServer> Server = new Lazy<ContentServer.ContentServer>(
            () => new ContentServer.ContentServer(Path.Combine(AppContext.BaseDirectory, "data")));

        /// <summary>Each test process keeps its isolated store in a folder of its own.</summary>
        [ModuleInitializer]
        internal static void UseStoreOfItsOwn()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());
        }

        /// <summary>A new folder name under the temporary folder, not yet made.</summary>
        internal static string NewFolder() => Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N"));

        public static string Url(string path) => Server.Value.BaseUrl + path;

        /// <summary>The registrations the content server's notification service holds.</summary>
        public static System.Collections.Concurrent.ConcurrentDictionary<string, string> Registrations => Server.Value.Registrations;

        /// <summary>The host's command that sets a setting of the app to a value.</summary>
        public static string[] Set(string key, string value) => new[] { "set", key, value };

        /// <summary>The host's command that clears the store, the settings and the tiles.</summary>
        public static readonly string[] Reset = { "reset" };

        /// <summary>What the host printed for tile number n.</summary>
        public static string Tile(string shown, int n) => Regex.Match(shown, $@"tile {n}: .*?(?=\ntile |\nsetting |$)", RegexOptions.Singleline).Value;

        /// <summary>Runs host commands in this process, one after another; returns what they printed.</summary>
        public static string Host(params string[][] commands)
        {
            StringWriter output = new StringWriter();
            foreach (string[] command in commands)
                PhoneHost.Program.Run(command, output);
            return output.ToString();
        }

        /// <summary>Launches the app in this process as the host does and gives it the commands; returns what the host printed.</summary>
        public static string Launch(params string[] commands)
        {
            StringWriter output = new StringWriter();
            PhoneHost.Program.Run(new[] { "launch" }, output, new StringReader(string.Join("\n", commands)));
            return output.ToString();
        }

        /// <summary>
        /// Lays the location Platform looked up earlier today, as on a phone that has run the app,
        /// so that a network change in a test does not send Platform to the outside lookup service.
        /// </summary>
        public static void LayFoundLocation()
        {
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["Platform_LocationLookup"] = "us";
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["Platform_LastLocationLookup"] = DateTime.UtcNow.ToString();
        }

        /// <summary>
        /// Runs host commands each in a process of its own, as the phone runs an app or an agent;
        /// offline ones in a network namespace that has no network. What follows "--" in a command
        /// is its standard input, a line each (the commands of a launch).
        /// </summary>
        public static string HostProcesses(params string[][] commands)
        {
            string store = NewFolder(), output = "";
            foreach (string[] command in commands)
            {
                bool offline = command[0] == "offline";
                int input = Array.IndexOf(command, "--");
                string[] arguments = command[(offline ? 1 : 0)..(input < 0 ? command.Length : input)];
                ProcessStartInfo start = new ProcessStartInfo(offline ? "unshare" : "dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
                string[] launcher = offline ? new[] { "-n", "dotnet" } : new string[0];
                foreach (string argument in launcher.Append(Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll")).Concat(arguments))
                    start.ArgumentList.Add(argument);
                start.Environment["XDG_DATA_HOME"] = store;
                using (Process process = Process.Start(start))
                {
                    process.StandardInput.Write(input < 0 ? "" : string.Join("\n", command[(input + 1)..]));
                    process.StandardInput.Close();
                    output += process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            return output;
        }
    }
}

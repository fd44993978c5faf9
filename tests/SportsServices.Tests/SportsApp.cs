using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Platform;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;

namespace PhoneTests
{
    /// <summary>
    /// The sports app as the example starts it, in the tests' process: its packaged configuration
    /// (the example's source, pointed at the test content server, whose tile pages sit in
    /// data/sports), Platform started in market en-us, and the all-sports configuration loaded.
    /// </summary>
    public static class SportsApp
    {
        static readonly Lazy<bool> started = new Lazy<bool>(() =>
        {
            Package();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            if (Application.Current == null)
                new Application();
            Process.Instance.OnInitialize().AsTask().Wait();
            SportsResponseData allSports = Request(new AllSportsInfoQuery(false));
            return SportsConfigurationManager.InitializeAllSportsInfo(((ValmeTec.Sports.Services.Models.Common.AllSportsPageDataModel)allSports.DataObject).Data);
        });

        public static void Start() => Assert(started.Value);

        static void Assert(bool value)
        {
            if (!value)
                throw new InvalidOperationException("the all-sports configuration did not load");
        }

        /// <summary>Writes the app's Configuration/Configuration.zip for the test content server.</summary>
        public static void Package()
        {
            string source = Path.Combine(AppContext.BaseDirectory, "sports-configuration");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "row.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sports-configuration.json")).Replace("{server}/sports/tiles/", "{server}/sports/"));
            MakeConfiguration.MakeZip(source, Path.Combine(AppContext.BaseDirectory, "Configuration", "Configuration.zip"), TestPhone.Url(""));
        }

        public static SportsResponseData Request(IUiQuery query) => (SportsResponseData)new SportsController().RequestV2(query).AsTask().Result;

        public static EndpointQuery Endpoint(string endpoint, string scenario, string league = "NFL_US") =>
            new EndpointQuery(new Dictionary<string, string> { { "endpoint", endpoint }, { "scenario", scenario }, { "league", league }, { "requestParams", "&count=5" } });

        /// <summary>The user's followed leagues and teams back to none.</summary>
        public static void ForgetFavourites()
        {
            RoamingDataManager.Instance.RemoveCollection("MyLeagues");
            RoamingDataManager.Instance.RemoveCollection("MyTeams");
        }
    }
}

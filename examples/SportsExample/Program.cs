// The sports services (013) with the app search (012) used as the sports app uses them, against
// the content server's sample data. The phone host runs it in its own process
// (phone --app sports run-example SportsExample), so the settings it writes stay in the sports app's
// isolated store, where the sports tile agent that the host runs next reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.SpeechService.Client.AppSearch;
using Platform;
using ValmeTec.Sports.Services;
using ValmeTec.Sports.Services.Models.Common;
using ValmeTec.Sports.Services.Storage;
using ValmeTec.Sports.Services.TypeDefs.Request;
using NewsPageDataModel = ValmeTec.Phone.SportsServices.Models.Common.NewsPageDataModel;

namespace SportsExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return RunAsync().GetAwaiter().GetResult();
        }

        static async Task<int> RunAsync()
        {
            // The app boots Platform: the packaged sports configuration names the data sources.
            await ServicesAccessor.Process.OnInitialize().AsTask();
            SportsController controller = new SportsController();

            // The all-sports configuration first: leagues, sports and the default leagues.
            SportsResponseData allSports = (SportsResponseData)await controller.RequestV2(new AllSportsInfoQuery(false));
            AllSportsPageDataModel allSportsModel = (AllSportsPageDataModel)allSports.DataObject;
            SportsConfigurationManager.InitializeAllSportsInfo(allSportsModel.Data);
            Console.WriteLine("all sports: {0}", allSports.RequestUrl);
            Console.WriteLine("  leagues: {0}", string.Join(", ", SportsConfigurationManager.GetAllLeagueNames().Select(name => name + " (" + SportsConfigurationManager.GetLeagueDisplayText((string)name) + ")")));
            Console.WriteLine("  my leagues: {0}", string.Join(", ", RoamingData.GetUserLeagueNames()));

            // Pages: a league, a team, the scoreboard, a league schedule and league news.
            await ShowAsync(controller, "league page", new PageQuery("entity", "null", new Dictionary<string, string> { { "entityType", "League" }, { "leagueType", "NFL_US" } }));
            await ShowAsync(controller, "team page", new PageQuery("entity", "null", new Dictionary<string, string> { { "entityId", "1" }, { "entityType", "Team" }, { "leagueType", "NFL_US" } }));
            await ShowAsync(controller, "scoreboard", new PageQuery("scoreboard", "top", new Dictionary<string, string>()));
            await ShowAsync(controller, "league schedule", new EndpointQuery(new Dictionary<string, string> { { "endpoint", "LeagueV1.svc/Schedule/NFL_US" }, { "league", "NFL_US" }, { "scenario", "LeagueSchedule" }, { "date", "{ms-client:today}" } }));
            await ShowAsync(controller, "league news", new EndpointQuery(new Dictionary<string, string> { { "endpoint", "LeagueV1.svc/News/NFL_US" }, { "league", "NFL_US" }, { "scenario", "LeagueNews" }, { "refreshFrequency", "Daily" }, { "requestParams", "&count=10" } }));

            // Search: the grammar, then the league rosters in batches.
            AppSearchProvider search = new AppSearchProvider();
            Console.WriteLine("search initialised: {0}", await search.InitializeAsync(0));
            List<LookupResult> teams = null;
            for (int wait = 0; wait < 50 && (teams == null || teams.Count == 0); wait++)
            {
                await Task.Delay(wait == 0 ? 0 : 200);
                teams = (List<LookupResult>)await search.AutoCompleteEntitiesAsync("seattle", AppSearchProvider.EntityTypeTeam);
            }
            SearchResult result = (SearchResult)await search.QueryAsync("seahawks schedule");
            Console.WriteLine("search \"seahawks schedule\": {0}", result == null ? "nothing" : (result.GrammarMatch == null ? "" : result.GrammarMatch.MatchingEntity.Id) + " " + string.Join(", ", result.EntityMatches.Select(match => match.MatchingEntity.Type + " " + match.MatchingEntity.Name)));
            foreach (SearchSuggestion suggestion in (IEnumerable<SearchSuggestion>)await search.AutoCompleteQueryAsync("nf"))
                Console.WriteLine("suggestion \"nf\": {0}", suggestion.SuggestionText);
            foreach (LookupResult team in teams ?? new List<LookupResult>())
                Console.WriteLine("team \"seattle\": {0} ({1})", team.MatchingEntity.Name, team.MatchingEntity.Id);

            // Favourites: a team added and removed again; the followed leagues stay.
            bool done;
            Console.WriteLine("add team NFL_US 1: {0}", SportsEntityManager.TryAddToCollection("MyTeams", "NFL_US", "1", out done));
            Console.WriteLine("team NFL_US 1 followed: {0}", SportsEntityManager.TryCheckEntityExistsInCollection("MyTeams", "NFL_US", "1", out done));
            Console.WriteLine("remove team NFL_US 1: {0}", SportsEntityManager.TryRemoveFromCollection("MyTeams", "NFL_US", "1", out done));
            Console.WriteLine("team NFL_US 1 followed: {0}", SportsEntityManager.TryCheckEntityExistsInCollection("MyTeams", "NFL_US", "1", out done));

            // The live-tile settings the sports tile agent reads, from the configuration.
            SettingsManager settings = SettingsManager.Instance;
            settings.EnableLiveTiles = true;
            settings.PrimaryLiveTileTitle = "Sports";
            settings.PrimaryLiveTileUrl = SportsConfigurationManager.GetCmsAppTileNotificationUrl();
            settings.LeagueLiveTileUrl = SportsConfigurationManager.GetCmsLeagueTileNotificationUrl();
            settings.LeagueTileCmsMappings = SportsConfigurationManager.GetLeagueTileCmsMappings();
            Console.WriteLine("live tiles: {0}, {1}, {2}, {3}", settings.PrimaryLiveTileTitle, settings.PrimaryLiveTileUrl, settings.LeagueLiveTileUrl, string.Join(", ", settings.LeagueTileCmsMappings.Select(pair => pair.Key + "=" + pair.Value)));
            return 0;
        }

        static async Task ShowAsync(SportsController controller, string title, IUiQuery query)
        {
            SportsResponseData response = (SportsResponseData)await controller.RequestV2(query);
            Console.WriteLine("{0}: {1} (valid: {2})", title, response.RequestUrl, response.IsValid);
            switch (response.IsValid ? response.DataObject : null)
            {
                case EntityPageDataModel page:
                    foreach (var cluster in page.pageData.Clusters)
                        Console.WriteLine("  cluster {0}", cluster.Id);
                    break;
                case LeagueScheduleDataModel schedule:
                    Console.WriteLine("  live game: {0}", schedule.HasLiveGame);
                    foreach (var game in schedule.WeekSchedule)
                        Console.WriteLine("  {0} {1} {2}-{3} {4} ({5})", game.GameDateTime, game.VisitingTeamName, game.VisitingTeamScore, game.HomeTeamScore, game.HomeTeamName, game.Status);
                    break;
                case NewsPageDataModel news:
                    foreach (var article in news.newsList)
                        Console.WriteLine("  {0} ({1})", article.Headline, article.Source);
                    break;
            }
        }
    }
}

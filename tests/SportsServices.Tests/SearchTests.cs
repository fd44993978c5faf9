/*
 * Tests app search against one shared AppSearchProvider. The provider is created lazily,
 * initialised once and polled until its team and player rosters answer lookups. Each test then
 * calls it synchronously, blocking on the async methods with AsTask().Result. Small helpers turn
 * query, suggestion and team-lookup results into SearchResult objects or plain name lists, so the
 * assertions compare names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SpeechService.Client.AppSearch;
using ValmeTec.Sports.Services;
using Xunit;
using static PhoneTests.SportsApp;

namespace PhoneTests
{
    /// <summary>App search (012 through 013): normalisation, the entity index, suggestions and grammar rules.</summary>
    public class SearchTests
    {
        /// <summary>
        /// Lazy builds the provider once for all tests, even though xUnit creates a class instance
        /// per test; its default mode also lets only one thread run the factory.
        /// </summary>
        static readonly Lazy<AppSearchProvider> searchReady = new Lazy<AppSearchProvider>(() =>
        {
            AppSearchProvider search = new AppSearchProvider();
            Assert.True(search.InitializeAsync(0).AsTask().Result);
            // True only when an entity lookup returns exactly one result; a null result, or one
            // that is not a List<LookupResult>, counts as not found.
            Func<string, string, bool> found = (text, type) => (search.AutoCompleteEntitiesAsync(text, type).AsTask().Result as List<LookupResult>)?.Count == 1;
            // Polls up to 100 times at 100 ms, about 10 seconds, until both a team and a player
            // resolve. After that the provider is returned anyway, and any assertion that still
            // finds nothing fails.
            for (int wait = 0; wait < 100 && !(found("bournemouth", AppSearchProvider.EntityTypeTeam) && found("wilson", AppSearchProvider.EntityTypePlayer)); wait++)
                System.Threading.Thread.Sleep(100);
            return search;
        });

        /// <summary>
        /// The tests' one provider, with its grammar and all team and player rosters loaded (every provider
        /// fills the same search dataset).
        /// </summary>
        static AppSearchProvider SearchReady() => searchReady.Value;

        readonly AppSearchProvider search;

        public SearchTests()
        {
            // Start runs before the shared provider is first built, which happens in the first
            // test's constructor.
            Start();
            search = SearchReady();
        }

        /// <summary>
        /// Casts the blocking query result; a query with no match stays null, which later
        /// assertions check for.
        /// </summary>
        SearchResult Query(string text) => (SearchResult)search.QueryAsync(text).AsTask().Result;

        IEnumerable<string> Suggest(string text) => ((IEnumerable<SearchSuggestion>)search.AutoCompleteQueryAsync(text).AsTask().Result).Select(suggestion => suggestion.SuggestionText);

        /// <summary>
        /// Returns the matching team entities' names in result order.
        /// </summary>
        IEnumerable<string> Teams(string text) => ((List<LookupResult>)search.AutoCompleteEntitiesAsync(text, AppSearchProvider.EntityTypeTeam).AsTask().Result).Select(result => result.MatchingEntity.Name);

        [Fact]
        public void AProviderNotYetInitialisedFindsNothing()
        {
            AppSearchProvider notStarted = new AppSearchProvider();

            // Without InitializeAsync, both a query and an entity lookup return null, not an empty
            // result.
            Assert.Null(notStarted.QueryAsync("seahawks").AsTask().Result);
            Assert.Null(notStarted.AutoCompleteEntitiesAsync("seattle", AppSearchProvider.EntityTypeTeam).AsTask().Result);
        }

        [Fact]
        public void QueriesAreNormalisedBeforeMatching()
        {
            // Case, leading and trailing spaces and repeated spaces are normalised away, so the
            // schedule rule and the team still match.
            SearchResult result = Query("  The SEAHAWKS   fixtures please ");

            Assert.Equal("TeamSchedule", result.GrammarMatch.MatchingEntity.Id);
            Assert.Equal("Seattle Seahawks", result.EntityMatches.Single().MatchingEntity.Name);
        }

        [Fact]
        public void TeamsAreFoundByAnyOfTheirNamesAndOnceAcrossLeagues()
        {
            // Each expected array has one element, so a team known in several leagues must appear
            // only once.
            Assert.Equal(new[] { "Seattle Seahawks" }, Teams("seattle"));
            Assert.Equal(new[] { "Denver Broncos" }, Teams("bron"));
            Assert.Equal(new[] { "A.F.C. Bournemouth" }, Teams("afc bournemouth"));
            // The unaccented "malaga" finds the accented team name.
            Assert.Equal(new[] { "Málaga CF" }, Teams("malaga"));
        }

        [Fact]
        public void PlayersAreIndexedWithTheirTeams()
        {
            SearchResult result = Query("russell wilson stats");

            Assert.Equal("PlayerStats", result.GrammarMatch.MatchingEntity.Id);
            Assert.Equal("Russell Wilson", result.EntityMatches.Single().MatchingEntity.Name);
            // Once initialised, an unknown player gives an empty list rather than null.
            Assert.Empty((List<LookupResult>)search.AutoCompleteEntitiesAsync("nobody", AppSearchProvider.EntityTypePlayer).AsTask().Result);
        }

        [Fact]
        public void SuggestionsKeepToTheGrammarsRules()
        {
            Assert.Equal(new[] { "NFL" }, Suggest("pro foot"));
            Assert.Equal(new[] { "Seattle Seahawks schedule" }, Suggest("seahawks sch"));
        }

        [Fact]
        public void GrammarItemsMatchOnlyTheirSportAndMarket()
        {
            Assert.Equal("Premier League", Query("epl table").EntityMatches.Single().MatchingEntity.Name);
            // "pro foot" suggests NFL, yet "pro football table" matches no grammar item, so a null
            // SearchResult comes back.
            Assert.Null(Query("pro football table"));
            Assert.Null(Query("fantasy draft"));
            // Maps the league "F1" to the sport name "OpenWheel".
            Assert.Equal("OpenWheel", Utils.GetSportsFromLeague("F1"));
        }
    }
}

namespace ValmeTec.Sports.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Security;
    using System.Threading.Tasks;
    using ValmeTec.Sports.Services.Models.Common;
    using ValmeTec.Sports.Services.SportsSearch;
    using ValmeTec.Sports.Services.SportsSearch.SearchableEntities;
    using ValmeTec.Sports.Services.TypeDefs.Request;
    using ValmeTec.Sports.Services.Utilities;
    using Platform.Utilities;
    using Microsoft.AppEx.Sports.Schemas.League;
    using Microsoft.AppEx.Sports.Schemas.Sdi;
    using Microsoft.AppEx.Sports.Schemas.TypeDefs;
    using Microsoft.AppEx.Sports.SportsEnums;
    using Microsoft.SpeechService.Client.AppSearch;
    using Platform.Configuration;
    using Windows.ApplicationModel;
    using Windows.Foundation;
    using Windows.Storage;
    using League = Microsoft.AppEx.Sports.SportsEnums.League;

    /// <summary>
    /// Implements the <see cref="IAppSearchProvider" />.
    /// </summary>
    public sealed class AppSearchProvider : IAppSearchProvider
    {
        /// <summary>
        /// AppSearchLibrary object.
        /// </summary>
        private SearchBase searchBase;

        /// <summary>
        /// Current status of the search provider.
        /// </summary>
        private InitializationStatus initializationStatus;

        /// <summary>
        /// Reference to the current basic initialization operation.
        /// </summary>
        private IAsyncOperation<bool> basicInitializationOp;

        /// <summary>
        /// Reference to the current initialization task. This member is used to allow Search to wait until
        /// Initialization is complete before returning values.
        /// </summary>
        private IAsyncOperation<bool> pendingInitializationTask = null;

        /// <summary>
        /// Map of the initialization states with the next operation to execute for a given state.
        /// </summary>
        private Dictionary<InitializationStatus, TaskInformation> statusToOperationMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppSearchProvider" /> class.
        /// </summary>
        [SecurityCritical]
        public AppSearchProvider()
        {
            // Every failed grammar step returns the status to NotInitialized, so
            // InitializeAsync(int) can start the whole sequence again.
            this.initializationStatus = InitializationStatus.NotInitialized;
            this.TeamEntities = new List<ISearchableEntity>();
            this.PlayerEntities = new List<ISearchableEntity>();
            this.statusToOperationMap = new Dictionary<InitializationStatus, TaskInformation>();
            this.pendingInitializationTask = null;

            // The grammar step runs from TryingToInitialize. On success it moves to
            // InitializedGrammar, which selects the batches step below. On failure it returns to
            // NotInitialized.
            TaskInformation initializingGrammarTask = new TaskInformation(
                InitializationStatus.InitializingGrammar,
                InitializationStatus.InitializedGrammar,
                InitializationStatus.NotInitialized,
                this.InitializeGrammarAsync);

            // The batches step runs from InitializedGrammar and moves to InitializedBatches on
            // success. On failure it stays at InitializedGrammar, so a later
            // CreateAsyncQueryByState call retries only the batches and keeps the grammar already
            // loaded.
            TaskInformation initializingBatchesTask = new TaskInformation(
                InitializationStatus.InitializingBatches,
                InitializationStatus.InitializedBatches,
                InitializationStatus.InitializedGrammar,
                this.InitializeBatchesAsync);

            // The map is keyed by the state a step runs from. A state with no entry ends the
            // chain, so InitializedBatches ends it unless InitializeGrammarAsync adds a follow-up
            // step for it.
            this.statusToOperationMap.Add(InitializationStatus.TryingToInitialize, initializingGrammarTask);
            this.statusToOperationMap.Add(InitializationStatus.InitializedGrammar, initializingBatchesTask);
        }

        /// <summary>
        /// Delegate that represents an initialization operation to be performed. This Delegate usually scheduled through the async utilities
        /// <param name="batchId">The batch identifier.</param>
        /// <param name="leagues">The list of leagues corresponding to the batch id.</param>
        /// </summary>
        /// <returns>A bool that determines if the Delegate is execute successfully.</returns>
        private delegate IAsyncOperation<bool> BatchOperationDelegate(int batchId, IList<League> leagues);

        /// <summary>
        /// Get the prioritized list of all leagues
        /// </summary>
        /// <returns>prioritized list of leagues</returns>
        public IList<League> PrioritizedListOfAllLeagues()
        {
            // The user's own sports come first, so their leagues are fetched in the earliest
            // batches.
            IList<object> sports = SportsConfigurationManager.GetUserSports();
            IList<League> priorityList = new List<League>();

            // Add the Users leagues
            League league;

            foreach (object sport in sports)
            {
                // Parsing ignores case. Sports that don't name a League value are skipped.
                if (Enum.TryParse<League>(sport.ToString(), true, out league))
                {
                    priorityList.Add(league);
                }
            }

            // Append rest of all league
            IList<League> allLeagues = SportsConfigurationManager.GetAllLeagues();
            foreach (League lg in allLeagues)
            {
                // Only leagues not already taken from the user's sports are appended, so a league
                // listed by both sources appears once, in its user position.
                if (!priorityList.Contains(lg))
                {
                    priorityList.Add(lg);
                }
            }

            return priorityList;
        }

        /// <summary>
        /// Gets the entity type for player.
        /// </summary>
        /// <value>
        /// The entity type player.
        /// </value>
        public static string EntityTypePlayer
        {
            get
            {
                return SearchableEntityType.Player.ToString();
            }
        }

        /// <summary>
        /// Gets the entity type for team.
        /// </summary>
        /// <value>
        /// The entity type team.
        /// </value>
        public static string EntityTypeTeam
        {
            get { return SearchableEntityType.Team.ToString(); }
        }

        /// <summary>
        /// Gets the grammar flavor for Player.
        /// </summary>
        /// <value>
        /// The grammar flavor for Player.
        /// </value>
        public static string FlavorPlayer
        {
            get { return "flavor.player"; }
        }

        /// <summary>
        /// Gets the grammar flavor for Team.
        /// </summary>
        /// <value>
        /// The grammar flavor for Team.
        /// </value>
        public static string FlavorTeam
        {
            get { return "flavor.team"; }
        }

        /// <summary>
        /// Gets the grammar flavor for League.
        /// </summary>
        /// <value>
        /// The grammar flavor for League.
        /// </value>
        public static string FlavorLeague
        {
            get { return "flavor.league"; }
        }

        /// <summary>
        /// Gets the fallback language code.
        /// </summary>
        /// <value>
        /// The fallback language code.
        /// </value>
        public static string FallbackLanguage
        {
            get { return "en"; }
        }

        /// <summary>
        /// Gets the maximum number of autosuggest entries.
        /// </summary>
        /// <value>The maximum number of autosuggest entries.</value>
        public static int MaxAutosuggestEntries
        {
            // The count is read from configuration on every access. The default is 5.
            get { return ConfigurationManager.Custom.GetInt32("MaxSearchSuggestions", 5); }
        }

        /// <summary>
        /// Gets the batch size.
        /// </summary>
        /// <value>The size of the batch.</value>
        public static int BatchSize
        {
            // The size is read from configuration on every access. The default is 10, and it sets
            // how many leagues go into one roster request.
            get { return ConfigurationManager.Custom.GetInt32("BatchSize", 10); }
        }

        /// <summary>
        /// Gets the suggestion image URL default.
        /// </summary>
        /// <value>
        /// The suggestion image URL default.
        /// </value>
        public static string SuggestionImageUrlDefault
        {
            get { return ConfigurationManager.Custom.GetString("SuggestionImageUrlDefault", "ms-appx:///images/sports_logo_small.png"); }
        }

        /// <summary>
        /// Gets a value indicating whether initialization of this instance is uninitialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is uninitialized; otherwise, <c>false</c>.
        /// </value>
        public bool IsUninitialized
        {
            // This is also true again after the grammar step fails, because that step's fail state
            // is NotInitialized.
            get { return this.initializationStatus == InitializationStatus.NotInitialized; }
        }

        /// <summary>
        /// Gets or sets the list of all the league names.
        /// </summary>
        /// <value>
        /// The list of all the league names.
        /// </value>
        private IList<League> AllLeagues { get; set; }

        /// <summary>
        /// Gets the list of League entities.
        /// </summary>
        private List<ISearchableEntity> LeagueEntities { get; set; }

        /// <summary>
        /// Gets the list of team entities.
        /// </summary>
        private List<ISearchableEntity> TeamEntities { get; set; }

        /// <summary>
        /// Gets or sets the list of player entities.
        /// </summary>
        private List<ISearchableEntity> PlayerEntities { get; set; }

        /// <summary>
        /// Gets or sets the task list.
        /// </summary>
        /// <value>
        /// The task list.
        /// </value>
        private List<BatchInformation> TaskList { get; set; }

        /// <summary>
        /// Object used to lock Init status
        /// </summary>
        private object lockForInitstatus = new object();

        /// <summary>
        /// The lock object
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// The query lock object.
        /// </summary>
        private object queryLock = new object();

        /// <summary>
        /// The search initialize lock
        /// </summary>
        private object searchInitLock = new object();

        /// <summary>
        /// Initialize batches information including a list of jobs fetching teams and players for every
        /// batch of leagues.
        /// </summary>
        /// <returns>true if initialized</returns>
        public bool InitializeBatchesInformation()
        {
            /// initialize the list
            this.TaskList = new List<BatchInformation>();

            // The batches follow this order, so the user's leagues are loaded first.
            this.AllLeagues = this.PrioritizedListOfAllLeagues();

            // For example, 23 leagues with a batch size of 10 give Ceiling(2.3) = 3 jobs, holding
            // 10, 10 and 3 leagues.
            int noOfJobs = (int)Math.Ceiling((double)this.AllLeagues.Count / (double)AppSearchProvider.BatchSize);

            // With no leagues no jobs exist. Returning false keeps InitializeAsync(int) from
            // leaving the NotInitialized state.
            if (!this.AllLeagues.Any())
            {
                return false;
            }

            List<League> leagueSublist = new List<League>(AppSearchProvider.BatchSize);

            // add the batch jobs, each with a set of batchSize leagues
            for (int i = 0; i < noOfJobs; i++)
            {
                // The last slice can be shorter than BatchSize, because Take stops at the end of
                // the list.
                leagueSublist = this.AllLeagues.Skip(i * AppSearchProvider.BatchSize).Take(AppSearchProvider.BatchSize).ToList();
                BatchInformation batchInfo = new BatchInformation(
                                    i,
                                    this.InitializeTeamsAsync,
                                    this.InitializePlayersAsync,
                                    leagueSublist);

                // add to the list
                this.TaskList.Add(batchInfo);
            }

            // Removing the follow-up step that a previous fallback grammar registered means a new
            // round ends at InitializedBatches, unless the fallback is used again.
            if (this.statusToOperationMap.ContainsKey(InitializationStatus.InitializedBatches))
            {
                this.statusToOperationMap.Remove(InitializationStatus.InitializedBatches);
            }

            return true;
        }

        /// <summary>
        /// Asynchronously initializes the search provider. Each state is updated
        /// upon the completion of a stage. 
        ///  1) Initialize Grammar - Gets the grammar from either the web service or the app package depending
        ///     on the availability of a valid grammar.
        ///  2) Initialize Batches - Runs the team jobs, then the player jobs, of every batch of leagues.
        /// </summary>
        /// <param name="delayInMilliseconds">The delay in milliseconds.</param>
        /// <returns>
        /// The status of provider initialization.
        /// </returns>
        [SecurityCritical]
        public IAsyncOperation<bool> InitializeAsync(int delayInMilliseconds)
        {
            // The lock makes sure concurrent callers start at most one initialization sequence.
            lock (this.searchInitLock)
            {
                // In any other state the call starts nothing and returns the operation saved by
                // the earlier call. That is null if no sequence was ever started.
                if (this.initializationStatus == InitializationStatus.NotInitialized)
                {
                    bool isJobsCreated = this.InitializeBatchesInformation();

                    if (isJobsCreated)
                    {
                        // This state is the key of the grammar step in the map, so
                        // CreateAsyncQueryByState below starts with the grammar.
                        this.initializationStatus = InitializationStatus.TryingToInitialize;

                        this.pendingInitializationTask = AsyncInfo.Run(async cancellationToken =>
                        {
                            return await Task.Run(async () =>
                            {
                                // The optional delay defers the network fetch, for example until
                                // app startup has finished.
                                if (delayInMilliseconds > 0)
                                {
                                    await Task.Delay(delayInMilliseconds);
                                }

                                Task<bool> initializationTask = this.CreateAsyncQueryByState();

                                if (initializationTask != null)
                                {
                                    // Only the first step's result is awaited here. Later steps
                                    // are chained from StartInitializationTask and keep running
                                    // after this operation completes.
                                    return await initializationTask;
                                }

                                return false;
                            });
                        });
                    }
                }

                return this.pendingInitializationTask;
            }
        }

        /// <summary>
        /// Simple fire and forget task to verify CreateAsync query
        /// </summary>
        /// <returns>Returns the overall intialization state</returns>
        private Task<bool> CreateAsyncQueryByState()
        {
            // The map lookup and the state change in StartInitializationTask happen under this
            // lock, so two concurrent callers don't both start the step for the same state.
            lock (this.queryLock)
            {
                // States that are not map keys, such as the Initializing ones or NotInitialized,
                // start nothing. This makes the call a no-op while a step is already running.
                if (this.statusToOperationMap.ContainsKey(this.initializationStatus))
                {
                    TaskInformation currentTask = this.statusToOperationMap[this.initializationStatus];

                    return this.StartInitializationTask(currentTask);
                }
            }

            return null;
        }

        /// <summary>
        /// Asynchronously start the initialization task. This will continue until the final state is achieved
        /// when the the Q is empted/set to Initialized and uninitialized state in case of failure
        /// </summary>
        /// <param name="taskInfo">The task information.</param>
        /// <returns>The operation status.</returns>
        private Task<bool> StartInitializationTask(TaskInformation taskInfo)
        {
            // Switching to the start state before the task runs takes the status out of the map's
            // keys, so repeated calls don't start this step again.
            this.initializationStatus = taskInfo.StartState;

            return Task.Run(async () =>
            {
                bool initializationSuccess = false;

                try
                {
                    initializationSuccess = await taskInfo.AsyncOp();
                    if (initializationSuccess)
                    {
                        // The success state is set before the chain call, so the lookup finds the
                        // next step. For example, InitializedGrammar leads to the batches step.
                        this.initializationStatus = taskInfo.SuccessState;
                        // This call is not awaited. The next step runs on its own task, and this
                        // task reports only its own step's result.
                        this.CreateAsyncQueryByState();
                    }
                    else
                    {
                        this.initializationStatus = taskInfo.FailState;
                    }
                }
                catch (Exception)
                {
                    // An exception counts as a failure and gets the same fail state as a false
                    // result.
                    this.initializationStatus = taskInfo.FailState;
                }

                return initializationSuccess;
            });
        }

        /// <summary>
        /// Asynchronously completes the initialization.
        /// </summary>
        /// <returns>the Work item status</returns> 
        [SecurityCritical]
        public IAsyncOperation<bool> InitializeAsync()
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                // This overload only yields once and reports success. It starts no initialization.
                await Task.Delay(System.TimeSpan.Zero);
                return true;
            });
        }

        /// <summary>
        /// Initializes the grammar asynchronously.
        /// </summary>
        /// <returns>The work item status</returns>
        private IAsyncOperation<bool> InitializeGrammarAsync()
        {
            // The operation is kept in a field because query methods await it as the latest
            // grammar load.
            this.basicInitializationOp = AsyncInfo.Run(async cancellationToken =>
            {
                bool operationStatus = false;

                try
                {
                    SportsController client = new SportsController();
                    IList<League> leaguesToQuery = this.AllLeagues;
                    // With no leagues loaded, the operation returns false without fetching.
                    if (leaguesToQuery != null && leaguesToQuery.Any())
                    {
                        //// Get the grammar from the service
                        SdiResponse querySportsGrammarResponse = (SdiResponse)await this.FetchGrammar(client);

                        // Get the fetched response data.
                        string fetchedData = string.Empty;

                        if (querySportsGrammarResponse != null)
                        {
                            // Only the first result is read, as the serialized grammar text.
                            fetchedData = (string)querySportsGrammarResponse.Results[0];
                        }

                        AppSearchGrammarResponse grammarResponse = null;
                        bool canUpdate = false;

                        if (string.IsNullOrEmpty(fetchedData))
                        {
                            // An empty or missing service response falls back to the grammar file
                            // in the app package.
                            fetchedData = await this.GetFallbackGrammar();

                            // assume that the fallback data is reliable and can be used to update search
                            canUpdate = true;
                        }

                        // Exit if search initialized during fetch or the fallback retrieval
                        if (this.statusToOperationMap.ContainsKey(InitializationStatus.InitializedBatches) && canUpdate)
                        {
                            operationStatus = false;
                        }
                        else
                        {
                            grammarResponse = Json.Deserialize<AppSearchGrammarResponse>(fetchedData);

                            if (grammarResponse != null)
                            {
                                // Entities and the search index are rebuilt under the same lock
                                // that team and player updates use, so they never see a half-built
                                // league list.
                                lock (this.lockObj)
                                {
                                    this.LeagueEntities = new List<ISearchableEntity>();
                                    this.PopulateSearchableEntities(grammarResponse);
                                    this.LeagueEntities.TrimExcess();
                                    SportsSearchDataset.Instance.InitializeLeaguesAndGrammar(this.LeagueEntities, grammarResponse);
                                    // A new SearchBase is built each time, so queries never run
                                    // against a grammar that is only half loaded.
                                    this.searchBase = new SearchBase();
                                    this.searchBase.Initialize(SportsSearchDataset.Instance);
                                }

                                // Only a fallback grammar registers a follow-up. The step runs
                                // from InitializedBatches and loads the grammar again after the
                                // rosters are in, so the service can still supply a current
                                // grammar.
                                if (canUpdate)
                                {
                                    if (!this.statusToOperationMap.ContainsKey(InitializationStatus.InitializedBatches))
                                    {
                                        TaskInformation initializedBatchesTask = new TaskInformation(
                                         InitializationStatus.ReInitializingGrammar,
                                         InitializationStatus.Initialized,
                                         InitializationStatus.InitializedBatches,
                                         this.InitializeGrammarAsync);

                                        this.statusToOperationMap.Add(InitializationStatus.InitializedBatches, initializedBatchesTask);
                                    }
                                    else
                                    {
                                        //// grammar retrieved after init, do not refresh search
                                        return false;
                                    }
                                }

                                operationStatus = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure in fetch, file read or deserialization reports false without
                    // changing the search data.
                    return false;
                }

                return operationStatus;
            });

            return this.basicInitializationOp;
        }

        /// <summary>
        /// Initializes the teams asynchronously.
        /// </summary>
        /// <param name="batchId">The batch identifier.</param>
        /// <param name="leagueList">The league list.</param>
        /// <returns>the work item result (HTTP client operation)</returns>
        private IAsyncOperation<bool> InitializeTeamsAsync(int batchId, IList<League> leagueList)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                bool operationStatus = false;

                try
                {
                    SportsController client = new SportsController();
                    LeagueEntitiesGrammarFlavorsQuery request = null;

                    // An empty batch reports failure, so the batch stays UnInitialized.
                    if (leagueList == null || !leagueList.Any())
                    {
                        return false;
                    }

                    request = null;

                    request = new LeagueEntitiesGrammarFlavorsQuery(
                           leagueList,
                           SearchEntityType.Team);

                    IAsyncOperationWithProgress<object, SportsServiceProgress> querySportsGrammarInfo = client.Request(request);
                    LeagueEntitiesGrammarFlavorsDataModel dataModel = (LeagueEntitiesGrammarFlavorsDataModel)await querySportsGrammarInfo;

                    // An invalid or empty response counts as a failure, and the batch will be
                    // retried.
                    if (dataModel == null || !dataModel.IsValid || dataModel.LeagueRosterMap == null)
                    {
                        return false;
                    }

                    lock (this.lockObj)
                    {
                        // The count taken before merging tells whether this batch added any team.
                        int initialCount = this.TeamEntities.Count;
                        foreach (var map in dataModel.LeagueRosterMap)
                        {
                            League league;
                            // Roster keys must match a League name exactly, because this parse
                            // does not ignore case. Unknown keys and null rosters are skipped.
                            if (Enum.TryParse<League>(map.Key, out league) && map.Value != null)
                            {
                                this.PopulateSearchableTeamEntities(map.Value, league);
                            }
                        }

                        this.TeamEntities.TrimExcess();
                        // The dataset is refreshed only when new teams were added. Teams merged
                        // into existing entries do not trigger it.
                        if (this.TeamEntities.Count - initialCount > 0)
                        {
                            SportsSearchDataset.Instance.InitializeTeams(this.TeamEntities);
                        }
                    }

                    operationStatus = true;
                }
                catch (Exception)
                {
                    return false;
                }

                return operationStatus;
            });
        }

        /// <summary>
        /// Initializes the players asynchronously.
        /// </summary>
        /// <param name="batchId">The batch identifier.</param>
        /// <param name="leagueList">The league list.</param>
        /// <returns>
        /// the work item result (HTTP client operation)
        /// </returns>
        private IAsyncOperation<bool> InitializePlayersAsync(int batchId, IList<League> leagueList)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                // Dependent on Roster entities being loaded. 
                bool operationStatus = false;

                try
                {
                    // Players are linked to teams already in TeamEntities, so this must run after
                    // the teams of the same leagues are loaded.
                    SportsController client = new SportsController();
                    LeagueEntitiesGrammarFlavorsQuery request = null;

                    if (leagueList == null || !leagueList.Any())
                    {
                        return false;
                    }

                    request = null;

                    request = new LeagueEntitiesGrammarFlavorsQuery(
                            leagueList,
                            SearchEntityType.Player);

                    IAsyncOperationWithProgress<object, SportsServiceProgress> querySportsGrammarInfo = client.Request(request);
                    LeagueEntitiesGrammarFlavorsDataModel dataModel = (LeagueEntitiesGrammarFlavorsDataModel)await querySportsGrammarInfo;

                    if (dataModel == null || !dataModel.IsValid || dataModel.LeagueRosterMap == null)
                    {
                        return false;
                    }

                    lock (this.lockObj)
                    {
                        int initialCount = this.PlayerEntities.Count;
                        foreach (var map in dataModel.LeagueRosterMap)
                        {
                            League league;
                            if (Enum.TryParse<League>(map.Key, out league) && map.Value != null)
                            {
                                this.PopulateSearchablePlayerEntities(map.Value, league);
                            }
                        }

                        this.PlayerEntities.TrimExcess();

                        // The dataset is refreshed only when new players were added.
                        if (this.PlayerEntities.Count - initialCount > 0)
                        {
                            SportsSearchDataset.Instance.InitializePlayers(this.PlayerEntities);
                        }

                        operationStatus = true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return operationStatus;
            });
        }

        /// <summary>
        /// Performs a Search and returns search results.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>
        /// Sports search results.
        /// </returns>
        public IAsyncOperation<object> QueryAsync(string query)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                Task<object> queryTask = Task.Run<object>(async () =>
                {
                    SearchResult searchResult = null;

                    // Each query also tries to move the initialization along from its current
                    // state, such as retrying failed batches.
                    this.CreateAsyncQueryByState();
                    // The wait covers only the latest grammar load. Results can come back before
                    // all rosters are loaded, and none come before a grammar load has started.
                    bool result = this.basicInitializationOp != null && await this.basicInitializationOp;

                    if (result && this.searchBase != null)
                    {
                        IEnumerable<SearchResult> results = null;

                        results = this.searchBase.Search(query, null);

                        // Only the best search result is returned, or null when there is none or
                        // the grammar failed.
                        searchResult = results.FirstOrDefault();
                    }

                    return searchResult;
                });

                return await queryTask;
            });
        }

        /// <summary>
        /// Gets auto complete suggestions based on a query
        /// </summary>
        /// <param name="query">query to match</param>
        /// <returns>List of auto complete suggestions</returns>
        public IAsyncOperation<object> AutoCompleteQueryAsync(string query)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                Task<object> queryTask = Task.Run<object>(async () =>
                {
                    // This resumes a stalled initialization in the same way as QueryAsync.
                    this.CreateAsyncQueryByState();

                    try
                    {
                        await this.basicInitializationOp;

                        List<SearchSuggestion> searchResultSuggestions = new List<SearchSuggestion>();
                        List<SearchSuggestion> toBeSortedEntitySuggestions = new List<SearchSuggestion>();

                        string currentSuffix = null;
                        // The query is normalized the same way as the suggestion text, so the
                        // prefix test in SortSearchSuggestions compares like with like.
                        string normalizedQuery = this.searchBase.Normalize(query);
                        int countToTake = AppSearchProvider.MaxAutosuggestEntries;

                        IEnumerable<SearchSuggestion> suggestions = this.searchBase.Suggest(query, null);

                        foreach (SearchSuggestion suggestion in suggestions)
                        {
                            // Suggestions arrive grouped by entity type. A change of type closes
                            // the group gathered so far, which is then sorted and trimmed.
                            if (suggestion.EntityMatches.Any() && currentSuffix != suggestion.EntityMatches[0].MatchingEntity.Type)
                            {
                                // Sort  search suggestions only selected suggestion results are team or players
                                if (toBeSortedEntitySuggestions.Any())
                                {
                                    // Sorting alphabetically first gives prefix matches a fixed
                                    // order before they are moved to the front.
                                    toBeSortedEntitySuggestions = toBeSortedEntitySuggestions.OrderBy(x => x.SuggestionText).ToList();

                                    this.SortSearchSuggestions(toBeSortedEntitySuggestions, normalizedQuery);
                                    searchResultSuggestions.AddRange(toBeSortedEntitySuggestions.Take(countToTake));

                                    // when you go to second,third, etc count decreses, atleast one each
                                    if (searchResultSuggestions.Count <= AppSearchProvider.MaxAutosuggestEntries)
                                    {
                                        countToTake = AppSearchProvider.MaxAutosuggestEntries - searchResultSuggestions.Count;
                                    }

                                    toBeSortedEntitySuggestions.Clear();
                                }

                                currentSuffix = suggestion.EntityMatches[0].MatchingEntity.Type;
                            }

                            // A suggestion without entity matches joins the current group.
                            toBeSortedEntitySuggestions.Add(suggestion);
                            if (countToTake == 0)
                            {
                                break;
                            }
                        }

                        // if suggestions left in revealed type, sort and take toprank based on paging
                        if (countToTake > 0 && toBeSortedEntitySuggestions.Any())
                        {
                            toBeSortedEntitySuggestions = toBeSortedEntitySuggestions.OrderBy(x => x.SuggestionText).ToList();

                            this.SortSearchSuggestions(toBeSortedEntitySuggestions, normalizedQuery);
                            searchResultSuggestions.AddRange(toBeSortedEntitySuggestions.Take(countToTake));
                        }

                        return searchResultSuggestions;
                    }
                    catch (Exception)
                    {
                        // Any failure, including a grammar that never loaded, gives an empty list
                        // instead of an error.
                        return Enumerable.Empty<SearchSuggestion>();
                    }
                });

                return await queryTask;
            });
        }

        /// <summary>
        /// This moves suggestions whose normalized text starts with the query in front of those
        /// that don't, keeping the alphabetical order inside each part. For example, [ab, x, ac]
        /// with query "a" becomes [ab, ac, x]. The query must already be normalized.
        /// </summary>
        private void SortSearchSuggestions(List<SearchSuggestion> toBeSortedEntitySuggestions, string query)
        {
            SearchSuggestion tempToken = null;

            // Find first EntityMatches array, we get only one entity here
            int currentIndex = 0;

            bool startSorting = false;

            for (int i = 0; i < toBeSortedEntitySuggestions.Count; i++)
            {
                // The prefix test is case sensitive, so it depends on Normalize giving both sides
                // the same form.
                if (this.searchBase.Normalize(toBeSortedEntitySuggestions[i].SuggestionText).StartsWith(query))
                {
                    // sorting
                    if (startSorting)
                    {
                        tempToken = toBeSortedEntitySuggestions[i];
                        // Moving an item from i to an earlier index shifts only the items between
                        // them. The item now at i is one that was already checked, so nothing is
                        // skipped.
                        toBeSortedEntitySuggestions.Remove(toBeSortedEntitySuggestions[i]);
                        toBeSortedEntitySuggestions.Insert(currentIndex, tempToken);
                    }

                    // ignore exact match and increment
                    currentIndex++;
                }
                else
                {
                    startSorting = true;
                }
            }
        }

        /// <summary>
        /// Autocompletes query for entities. Used for entity disambiguation.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>
        /// Search results for the entity type.
        /// </returns>
        public IAsyncOperation<object> AutoCompleteEntitiesAsync(string query, string entityType)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                Task<object> queryTask = Task.Run<object>(async () =>
                {
                    IEnumerable<LookupResult> localEntityResults = null;

                    this.CreateAsyncQueryByState();
                    // This waits only for the grammar load, as in QueryAsync.
                    bool result = this.basicInitializationOp != null && await this.basicInitializationOp;

                    if (result && this.searchBase != null)
                    {
                        localEntityResults = this.searchBase.SuggestEntities(query, entityType, null);
                    }

                    List<LookupResult> entityResults = null;

                    if (localEntityResults != null)
                    {
                        // The order is alphabetical by name, with exact normalized matches moved
                        // to the top by SortSuggestions.
                        entityResults = localEntityResults.OrderBy(x => x.MatchingEntity.Name).ToList();
                        this.SortSuggestions(entityResults, this.searchBase.Normalize(query));
                    }

                    // The result is null when the grammar failed or no search index exists.
                    return entityResults;
                });

                return await queryTask;
            });
        }

        /// <summary>
        /// Sorts the expected match suggestions on top
        /// </summary>
        /// <param name="toBeSortedEntitySuggestions">list of suggestions</param>
        /// <param name="query">user input text</param>
        private void SortSuggestions(List<LookupResult> toBeSortedEntitySuggestions, string query)
        {
            LookupResult tempToken = null;

            // Find first EntityMatches array, we get only one entity here
            int currentIndex = 0;

            for (int i = 0; i < toBeSortedEntitySuggestions.Count; i++)
            {
                if (this.searchBase.Normalize(toBeSortedEntitySuggestions[i].MatchingEntity.Name).Equals(query))
                {
                    tempToken = toBeSortedEntitySuggestions[i];
                    toBeSortedEntitySuggestions.Remove(toBeSortedEntitySuggestions[i]);
                    // The item is inserted at or before i, so the loop moves on past items that
                    // were already checked.
                    toBeSortedEntitySuggestions.Insert(currentIndex, tempToken);

                    // ignore exact match and increment
                    currentIndex++;
                }
            }
        }

        /// <summary>
        /// Fetches the grammar.
        /// </summary>
        /// <param name="sportsController">The sports controller.</param>
        /// <returns>the work item result (HTTP client operation)</returns>
        private IAsyncOperation<object> FetchGrammar(SportsController sportsController)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                AppSearchQuery request = new AppSearchQuery();
                IAsyncOperationWithProgress<object, SportsServiceProgress> querySportsGrammarInfo = sportsController.Request(request);

                // The untyped result is cast by the caller. A null result leads to the fallback
                // grammar.
                object result = await querySportsGrammarInfo;
                return result;
            });
        }

        /// <summary>
        /// call to get the fall back Grammar
        /// </summary>
        /// <returns>returns a fallback grammar</returns>
        private async Task<string> GetFallbackGrammar()
        {
            var sportsDataDirectory = "SportsSearch";

            // Get the file from the app package
            StorageFile searchGrammarFile = await Package.Current.InstalledLocation.GetFileAsync(System.IO.Path.Combine(sportsDataDirectory, "sportsGrammar.default.json"));

            // get input stream and read its contents to string
            var stream = await searchGrammarFile.OpenStreamForReadAsync();
            var reader = new System.IO.StreamReader(stream);
            return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// Populates the local structure of searchable entities based on the grammar provided by search services).
        /// </summary>
        /// <param name="grammar">The grammar.</param>
        private void PopulateSearchableEntities(AppSearchGrammarResponse grammar)
        {
            // The dictionary maps a league name from configuration to its display text and its
            // extra short codes.
            Dictionary<string, Tuple<string, List<string>>> leagueDictionary = new Dictionary<string, Tuple<string, List<string>>>();
            IList<object> leagueList = SportsConfigurationManager.GetAllLeagueNames();
            foreach (string value in leagueList)
            {
                //// get the display text from config.json
                string displayText = SportsConfigurationManager.GetLeagueDisplayText(value);
                // Duplicate league names from configuration are kept only once.
                if (!leagueDictionary.ContainsKey(value))
                {
                    leagueDictionary.Add(value, new Tuple<string, List<string>>(displayText, new List<string>()));
                }
            }

            if (grammar != null && grammar.Flavors != null)
            {
                var leagueFlavor = grammar.Flavors.Where(flavor => AppSearchProvider.FlavorLeague.Equals(flavor.ID)).FirstOrDefault();
                if (leagueFlavor != null && leagueFlavor.Data != null)
                {
                    foreach (AppSearchResponse response in leagueFlavor.Data)
                    {
                        // Grammar entries map a short code (Key) to a league name (Value). Leagues
                        // not in configuration are ignored.
                        if (leagueDictionary.ContainsKey(response.Value))
                        {
                            var leagueShortCodes = leagueDictionary[response.Value].Item2;

                            // /// Shortname and name should not be null and ignore duplicates
                            if (leagueDictionary[response.Value].Item1 != response.Key
                                && !(leagueShortCodes.Contains(response.Key)))
                            {
                                leagueDictionary[response.Value].Item2.Add(response.Key);
                            }
                        }
                    }
                }
            }

            // Every configured league becomes an entity, even one with no short codes from the
            // grammar.
            foreach (string key in leagueDictionary.Keys)
            {
                this.LeagueEntities.Add(new ValmeTec.Sports.Services.SportsSearch.SearchableEntities.League(key, leagueDictionary[key].Item1, leagueDictionary[key].Item2));
            }
        }

        /// <summary>
        /// Populates the league entity list with searchable entities.
        /// </summary>
        /// <param name="leagueRoster">The league roster.</param>
        /// <param name="league">The league.</param>
        private void PopulateSearchableTeamEntities(LeagueRosterSchema leagueRoster, League league)
        {
            foreach (TeamRoster teamRoster in leagueRoster.Teams)
            {
                // Teams are matched by GlobalId. A team found in several leagues gets a single
                // entity with one extra participation for each league.
                ISearchableEntity team = this.TeamEntities.FirstOrDefault(te => ((ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Team)te).GlobalId == teamRoster.GlobalId);
                if (team == null)
                {
                    team = new ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Team(teamRoster.Id, teamRoster.GlobalId, teamRoster.FullName, teamRoster.Name, league);
                    this.TeamEntities.Add(team);
                }
                else
                {
                    ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Team currentTeam = (ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Team)team;
                    currentTeam.AddParticipation(league, teamRoster.Id);
                }
            }
        }

        /// <summary>
        /// Populates the league player entity list with searchable entities.
        /// </summary>
        /// <param name="leagueRoster">The league roster.</param>
        /// <param name="league">The league.</param>
        private void PopulateSearchablePlayerEntities(LeagueRosterSchema leagueRoster, League league)
        {
            foreach (TeamRoster teamRoster in leagueRoster.Teams)
            {
                // Players whose team was not loaded are skipped. This is why team batches must be
                // loaded before player data.
                ISearchableEntity team = this.TeamEntities.FirstOrDefault(te => ((ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Team)te).GlobalId == teamRoster.GlobalId);

                if (team == null)
                {
                    continue;
                }

                foreach (Microsoft.AppEx.Sports.Schemas.TypeDefs.Player playerEntry in teamRoster.Players)
                {
                    // Players are matched by GlobalId. A repeat records an extra league and team
                    // participation instead of a second entity.
                    ISearchableEntity player = this.PlayerEntities.FirstOrDefault(pe => ((ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Player)pe).GlobalId == playerEntry.GlobalId);
                    if (player == null)
                    {
                        player = new ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Player(playerEntry.Id, playerEntry.GlobalId, playerEntry.Name, playerEntry.LastName, teamRoster.GlobalId, league);
                        this.PlayerEntities.Add(player);
                    }
                    else
                    {
                        ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Player currentPlayer = (ValmeTec.Sports.Services.SportsSearch.SearchableEntities.Player)player;
                        currentPlayer.AddParticipation(league, teamRoster.GlobalId, playerEntry.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Class that defines a batch of initialization steps including Leagues, Team, players
        /// coupled into a work item to be scheduled. 
        /// </summary>
        private sealed class BatchInformation
        {
            /// <summary>
            /// Current execution state of the batch.
            /// </summary>
            public BatchExecutionState BatchState;

            /// <summary>
            /// Initializes a new instance of the <see cref="BatchInformation"/> class.
            /// </summary>
            /// <param name="batchId">The batch identifier.</param>
            /// <param name="asyncOpTeams">The asynchronous op teams.</param>
            /// <param name="asyncOpPlayers">The asynchronous op players.</param>
            /// <param name="leagueList">The league list.</param>
            public BatchInformation(int batchId, BatchOperationDelegate asyncOpTeams, BatchOperationDelegate asyncOpPlayers, List<League> leagueList)
            {
                this.AsyncOpTeams = asyncOpTeams;
                this.AsyncOpPlayers = asyncOpPlayers;
                this.BatchId = batchId;
                this.LeagueList = leagueList;
                this.BatchState = BatchExecutionState.UnInitialized;
            }

            /// <summary>
            /// Gets or sets the asynchronous op teams.
            /// </summary>
            /// <value>
            /// The asynchronous op teams.
            /// </value>
            public BatchOperationDelegate AsyncOpTeams { get; set; }

            /// <summary>
            /// Gets or sets the asynchronous op players.
            /// </summary>
            /// <value>
            /// The asynchronous op players.
            /// </value>
            public BatchOperationDelegate AsyncOpPlayers { get; set; }

            /// <summary>
            /// Gets or sets the batch identifier.
            /// </summary>
            /// <value>
            /// The batch identifier.
            /// </value>
            public int BatchId { get; set; }

            /// <summary>
            /// Gets or sets the league list.
            /// </summary>
            /// <value>
            /// The league list.
            /// </value>
            public List<League> LeagueList { get; set; }
        }

        /// <summary>
        /// The states describe batch progress. UnInitialized batches are tried again the next time
        /// the batches step runs.
        /// </summary>
        private enum BatchExecutionState
        {
            UnInitialized,
            TeamsInitialized,
            Initialized
        }

        /// <summary>
        /// Enum that describes the initialization states of the search provider.
        /// </summary>
        private enum InitializationStatus
        {
            NotInitialized,
            TryingToInitialize,
            InitializingGrammar,
            InitializedGrammar,
            InitializingBatches,
            InitializedBatches,
            ReInitializingGrammar,
            Initialized
        }

        /// <summary>
        /// Delegate that represents an initialization operation to be performed. This Delegate usually scheduled through the async utilities
        /// </summary>
        /// <returns>A bool that determines if the Delegate is execute successfully.</returns>
        private delegate IAsyncOperation<bool> InitializationOperationDelegate();

        /// <summary>
        /// Initializes the teams in batches.
        /// </summary>
        /// <returns> the operation constructed, status as shown in the last call back</returns>
        [SecurityCritical]
        private IAsyncOperation<bool> InitializeBatchesAsync()
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                bool success = true;
                for (int i = 0; i < this.TaskList.Count; i++)
                {
                    // Finished batches are skipped, so a retry fetches only the batches that
                    // failed.
                    if (this.TaskList[i].BatchState == BatchExecutionState.Initialized)
                    {
                        continue;
                    }

                    try
                    {
                        // initialize teams
                        if (this.TaskList[i].BatchState == BatchExecutionState.UnInitialized)
                        {
                            // execute with batchId and league lists 
                            bool teamsSuccess = await this.TaskList[i].AsyncOpTeams(this.TaskList[i].BatchId, this.TaskList[i].LeagueList);
                            if (teamsSuccess)
                            {
                                this.TaskList[i].BatchState = BatchExecutionState.TeamsInitialized;
                            }
                            else
                            {
                                // The failed batch stays UnInitialized and makes the whole step
                                // report false, but the remaining batches still run.
                                this.TaskList[i].BatchState = BatchExecutionState.UnInitialized;
                                success = false;
                                continue;
                            }
                        }

                        // initialize players, which are linked to the teams loaded above
                        if (this.TaskList[i].BatchState == BatchExecutionState.TeamsInitialized)
                        {
                            bool playersSuccess = await this.TaskList[i].AsyncOpPlayers(this.TaskList[i].BatchId, this.TaskList[i].LeagueList);
                            if (!playersSuccess)
                            {
                                // The batch keeps its teams; only the players step is retried.
                                success = false;
                                continue;
                            }
                        }

                        // After the players step, the batch is marked done.
                        this.TaskList[i].BatchState = BatchExecutionState.Initialized;
                    }
                    catch (Exception)
                    {
                        // An exception is treated like a false result for this batch, and the
                        // other batches still run.
                        this.TaskList[i].BatchState = BatchExecutionState.UnInitialized;
                        success = false;
                    }
                }

                return success;
            });
        }

        /// <summary>
        /// Yet another state pattern to capture information needed for workitem scheduling
        /// and to perform work item's execution status verification
        /// </summary>
        private sealed class TaskInformation
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TaskInformation"/> class.
            /// </summary>
            /// <param name="startState">The start state.</param>
            /// <param name="successState">The success state.</param>
            /// <param name="failState">The fail state.</param>
            /// <param name="asyncOp">The asynchronous op.</param>
            public TaskInformation(
                                    InitializationStatus startState,
                                    InitializationStatus successState,
                                    InitializationStatus failState,
                                    InitializationOperationDelegate asyncOp)
            {
                this.StartState = startState;
                this.SuccessState = successState;
                this.FailState = failState;
                this.AsyncOp = asyncOp;
            }

            /// <summary>
            /// Gets or sets the state of the start.
            /// </summary>
            /// <value>
            /// The state of the start.
            /// </value>
            public InitializationStatus StartState { get; set; }

            /// <summary>
            /// Gets or sets the state of the success.
            /// </summary>
            /// <value>
            /// The state of the success.
            /// </value>
            public InitializationStatus SuccessState { get; set; }

            /// <summary>
            /// Gets or sets the state of the fail.
            /// </summary>
            /// <value>
            /// The state of the fail.
            /// </value>
            public InitializationStatus FailState { get; set; }

            /// <summary>
            /// Gets or sets the asynchronous op.
            /// </summary>
            /// <value>
            /// The asynchronous op.
            /// </value>
            public InitializationOperationDelegate AsyncOp { get; set; }
        }
    }
}

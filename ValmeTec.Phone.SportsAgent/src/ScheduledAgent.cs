/*
 * Runs as a scheduled background agent that refreshes the app's live tiles from remote tile
 * content. Each invocation first reads tile settings from isolated storage into static fields
 * while holding a named mutex. Then, only when tiles are enabled, it updates the primary tile and
 * walks the other pinned tiles, and finally signals completion. Secondary tiles carry their
 * parameters in the query string of their navigation URI, and a league name from there is turned
 * into a service URL. Fetching and rendering are delegated to SportsTileManager.UpdateAppTile, and
 * each step swallows its own exceptions.
 */
using Microsoft.Phone.Scheduler;
using BackgroundServices;
using System;
using System.Windows;
using BackgroundServices.TileManagement;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Linq;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Diagnostics;

namespace ValmeTec.Phone.SportsAgent
{
    public class ScheduledAgent : BackgroundServices.ValmeTecPhoneScheduledAgent
    {
        #region Variables
        /// <summary>
        /// Named mutex guarding the settings reads; a named mutex is visible across processes, so
        /// any process opening the same name is held off while the settings are read.
        /// </summary>
        Mutex LiveTileSettingsMutex;
        IsolatedStorageSettings isolatedStore;
        /// <summary>
        /// These are static, so they keep their values between invocations in the same process.
        /// When the settings store cannot be opened or the mutex cannot be taken, no read happens,
        /// and earlier values or the type defaults (false, null) remain.
        /// </summary>
        static bool EnableLiveTiles;
        static string PrimaryLiveTileTitle;
        static string PrimaryLiveTileURL;
        static string LeagueLiveTileURL;
        static Dictionary<string, string> LeagueTileCmsMappings;
        #endregion
        #region AgentMethods

        /// <summary>
        /// OnInvoke is the main handler of the live tile updates requested by the operating system. While it is staded (active)
        /// it cannot be interrupted by another call to OnInvoke. More details about the lifetime of an agent can be found here:
        /// http://msdn.microsoft.com/en-us/library/hh202945(v=vs.92).aspx
        /// </summary>
        /// <param name="task"></param>
        protected override void OnInvoke(ScheduledTask task)
        {
            // Settings must be read first because both update methods only use the static fields
            // filled here.
            ReadTileSettings();
            if (EnableLiveTiles)
            {
                UpdatePrimaryTile();
                UpdateSecondaryTiles();
            }
            // Reached whether or not any tile was updated, because the update methods catch their
            // own exceptions; it tells the scheduler this run has ended.
            NotifyComplete();

        }

        /// <summary>
        /// Each step runs only if the one before succeeded: no settings store means no mutex, and
        /// no mutex means no reads. The title, URLs and mappings are read only when tiles are
        /// enabled, so a disabled state leaves them as they were.
        /// </summary>
        private void ReadTileSettings()
        {
            if (InitializeAppSettings())
            {
                if (AcquireMutex())
                {
                    ReadLiveTileEnabledFromSettings();

                    if (EnableLiveTiles)
                    {
                        ReadPrimaryLiveTileTitleFromSettings();
                        ReadPrimaryLiveTileUrlFromSettings();
                        ReadLeagueLiveTileUrlFromSettings();
                        ReadLeagueTileCmsMappingsFromSettings();
                    }
                    // Reached only after WaitOne returned, and after the reads, since each read
                    // method catches its own exceptions.
                    ReleaseMutex();
                }
            }
        }

        private void ReleaseMutex()
        {
            try
            {
                LiveTileSettingsMutex.ReleaseMutex();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// WaitOne has no timeout, so this blocks until the mutex is owned. Any exception during
        /// creation or waiting returns false, which skips all settings reads.
        /// </summary>
        private bool AcquireMutex()
        {
            bool returnStatus = true;
            try
            {
                LiveTileSettingsMutex = new Mutex(false, "appex.sports.services.mutex.livetile");
                LiveTileSettingsMutex.WaitOne();
            }
            catch (Exception)
            {
                returnStatus = false;
            }
            return returnStatus;
        }

        private bool InitializeAppSettings()
        {
            bool returnStatus = true;
            try
            {
                isolatedStore = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception)
            {
                returnStatus = false;
            }
            return returnStatus;

        }

        private void ReadLiveTileEnabledFromSettings()
        {

            try
            {
                // A missing key leaves false, so tiles stay disabled unless the setting was stored
                // as true; a read that throws also forces false.
                isolatedStore.TryGetValue<bool>("EnableLiveTiles", out EnableLiveTiles);

            }
            catch (Exception ex)
            {
                EnableLiveTiles = false;
            }
        }

        private void ReadLeagueTileCmsMappingsFromSettings()
        {
            try
            {
                // A missing key leaves the mapping null, and the null check in
                // UpdateSecondaryTiles then falls back to the league name plus .xml.
                isolatedStore.TryGetValue<Dictionary<string, string>>("LeagueTileCmsMappings", out LeagueTileCmsMappings);

            }
            catch (Exception ex)
            {
                LeagueTileCmsMappings = new Dictionary<string, string>();
            }
        }

        private void ReadLeagueLiveTileUrlFromSettings()
        {
            try
            {
                // Any {LeagueTilePage} placeholder in this URL is replaced per tile in
                // UpdateSecondaryTiles.
                isolatedStore.TryGetValue<string>("LeagueLiveTileUrl", out LeagueLiveTileURL);

            }
            catch (Exception ex)
            {
                LeagueLiveTileURL = string.Empty;
            }
        }

        private void ReadPrimaryLiveTileUrlFromSettings()
        {
            try
            {
                isolatedStore.TryGetValue<string>("PrimaryLiveTileUrl", out PrimaryLiveTileURL);

            }
            catch (Exception ex)
            {
                PrimaryLiveTileURL = string.Empty;
            }
        }

        private void ReadPrimaryLiveTileTitleFromSettings()
        {
            try
            {
                isolatedStore.TryGetValue<string>("PrimaryLiveTileTitle", out PrimaryLiveTileTitle);

            }
            catch (Exception ex)
            {
                PrimaryLiveTileTitle = string.Empty;

            }
        }


        private void UpdateSecondaryTiles()
        {
            try
            {
                // Skip(1) leaves out the first active tile, which UpdatePrimaryTile treats as the
                // primary tile.
                var secondaryTiles = ShellTile.ActiveTiles.Skip(1);

                foreach (var secondaryTile in secondaryTiles)
                {
                    // The text after the first '?' is split into name=value pairs, and only
                    // entityType, league and title are kept. A later duplicate name overwrites an
                    // earlier one, and values are used without URL decoding. Any exception here or
                    // below, such as from a URI with no query, is caught outside the loop and ends
                    // the pass over the remaining tiles.
                    var parameters = secondaryTile.NavigationUri.ToString().Split('?')[1];
                    var parameterItems = parameters.Split('&');
                    string entityType = null;
                    string league = null;
                    string title = null;
                    foreach (var parameterItem in parameterItems)
                    {
                        var param = parameterItem.Split('=');
                        if (param[0].Equals("entityType"))
                        {
                            entityType = param[1];
                        }
                        if (param[0].Equals("league"))
                        {
                            league = param[1];
                        }
                        if (param[0].Equals("title"))
                        {
                            title = param[1];
                        }
                    }

                    // Only tiles whose entityType is league, in any letter case, are refreshed;
                    // other types are left as they are.
                    switch (entityType.ToLowerInvariant())
                    {
                        case "league":
                            // Example: league=abc with no mapping gives abc.xml. A mapping entry
                            // for abc replaces that with the mapped value, and the result is put
                            // in place of {LeagueTilePage}.
                            string serviceUrl = league + ".xml";
                            if (LeagueTileCmsMappings != null && LeagueTileCmsMappings.ContainsKey(league))
                            {
                                serviceUrl = LeagueTileCmsMappings[league];
                            }
                            var primaryLiveTileServiceUrl = LeagueLiveTileURL.Replace("{LeagueTilePage}", serviceUrl);
                            // A blank result, such as from an empty stored URL, skips this tile.
                            if (!string.IsNullOrWhiteSpace(primaryLiveTileServiceUrl))
                            {
                                // The league value is passed as the identifier for the secondary
                                // tile image.
                                SportsTileManager.UpdateAppTile(TileType.Secondary, secondaryTile, primaryLiveTileServiceUrl, title, league);
                            }
                            break;
                        default:
                            break;
                    }
                }

            }
            catch (Exception) { }

        }

        private void UpdatePrimaryTile()
        {
            try
            {
                // Updates only the first active tile, and only when a primary tile URL was stored;
                // the primary tile gets an empty image identifier.
                if (!string.IsNullOrWhiteSpace(PrimaryLiveTileURL))
                {
                    var primaryTile = ShellTile.ActiveTiles.First();
                    SportsTileManager.UpdateAppTile(TileType.Primary, primaryTile, PrimaryLiveTileURL, PrimaryLiveTileTitle, string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }

        
        // Code to execute on Unhandled Exceptions
        static ScheduledAgent()
        {
            
            // BeginInvoke queues the subscription onto the UI dispatcher, so it runs on that
            // thread and only after this static constructor has returned.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += UnhandledException;
            });
        }

        /// <summary>
        /// Only breaks into an attached debugger; the exception is not marked as handled.
        /// </summary>
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }
        #endregion
    }
}

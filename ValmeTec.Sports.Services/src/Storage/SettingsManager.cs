/*
 * Keeps app settings in a per-instance cache backed by roaming storage through RoamingDataManager,
 * with defaults taken from the custom configuration. Reads go through TryReadSetting, which loads
 * each setting once from roaming storage (or its default) and then serves the cached copy. Writes
 * go through TryWriteSetting, which updates the cache only after the roaming write succeeds.
 * Writing the auto-refresh flag or interval index recomputes the static table of refresh intervals
 * that the static properties expose. The typed properties at the end wrap these two calls, and the
 * live-tile ones write while holding a named system mutex.
 */
using Microsoft.AppEx.Sports.Schemas.TypeDefs;
using Platform.Configuration;
using Platform.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Windows.Storage;

namespace ValmeTec.Sports.Services.Storage
{
    public sealed class SettingsManager
    {
        /// <summary>
        /// Name of a system-wide mutex; any process that opens a mutex with this name waits on the
        /// same lock that WriteSettingSharedWithBackgroundAgent takes.
        /// </summary>
        private const string LiveTileMutexId = @"appex.sports.services.mutex.livetile";
        /// <summary>
        /// A thread-safe Lazy makes concurrent first calls to Instance build a single
        /// SettingsManager, and the private constructor leaves Instance as the only way to get one.
        /// </summary>
        static Lazy<SettingsManager> instance = new Lazy<SettingsManager>(() => { return new SettingsManager(); }, isThreadSafe: true);
        /// <summary>
        /// Maps each setting to its key in roaming storage; TryWriteSetting and TryReadSetting
        /// index this directly, so every type accepted by IsValidSettingType needs an entry here.
        /// </summary>
        readonly Dictionary<SettingsType, string> setting = new Dictionary<SettingsType, string>
        {
            {SettingsType.AutoRefresh, "autoRefresh"},
            {SettingsType.AutoRefreshInterval, "refreshIntervalIndex"},
            {SettingsType.AutoUpdate, "autoUpdate"},
            {SettingsType.SearchHistory, "searchHistory"},
            {SettingsType.ApplicationServerEnvironment, "applicationServerEnvironment"},
            {SettingsType.CmsPreviewDebugModeOnly, "cmspreviewdebugmodeonly"},
            {SettingsType.PrimaryLiveTileUrl, "PrimaryLiveTileUrl"},
            {SettingsType.LeagueLiveTileUrl, "LeagueLiveTileUrl"},
            {SettingsType.PrimaryLiveTileTitle, "PrimaryLiveTileTitle"},
            {SettingsType.LeagueTileCmsMappings, "LeagueTileCmsMappings"},
            {SettingsType.EnableLiveTiles, "EnableLiveTiles"},
        };
        /// <summary>
        /// Base values selected by the stored AutoRefreshInterval index: index 0 gives 30, 1 gives
        /// 60 and 2 gives 90. TryGetIntervalList hands out this same array.
        /// </summary>
        readonly int[] intervals = new int[] { 30, 60, 90 };
        /// <summary>
        /// Static, so shared across the process; these starting values hold until the first
        /// successful write of AutoRefresh or AutoRefreshInterval, after which
        /// ComputeRefreshInterval replaces them, with NeverRefresh staying -1.
        /// </summary>
        static Dictionary<RefreshIntervalMode, int> currentRefreshIntervals = new Dictionary<RefreshIntervalMode, int> {
            {RefreshIntervalMode.NeverRefresh, -1},
            {RefreshIntervalMode.SlowRefresh, 90},
            {RefreshIntervalMode.MediumRefresh, 60},
            {RefreshIntervalMode.FastRefresh, 30}
        };
        /// <summary>
        /// Cached values; an entry is returned only once settingInitStatus marks it loaded, so the
        /// starting values here, including the null mappings, are not seen by readers before a load
        /// or write.
        /// </summary>
        Dictionary<SettingsType, object> currentSetting = new Dictionary<SettingsType, object>() {
            {SettingsType.AutoRefresh, true},
            {SettingsType.AutoRefreshInterval, 0},
            {SettingsType.AutoUpdate, true},
            {SettingsType.SearchHistory, true},
            {SettingsType.ApplicationServerEnvironment, 0},
            {SettingsType.CmsPreviewDebugModeOnly, true},
            {SettingsType.PrimaryLiveTileUrl, string.Empty},
            {SettingsType.LeagueLiveTileUrl, string.Empty},
            {SettingsType.PrimaryLiveTileTitle, string.Empty},
            {SettingsType.LeagueTileCmsMappings, null},
            {SettingsType.EnableLiveTiles, true},
        };
        /// <summary>
        /// Records which cache entries have been loaded or written; TryReadSetting indexes it
        /// without a check, so it needs the same keys as currentSetting.
        /// </summary>
        Dictionary<SettingsType, bool> settingInitStatus = new Dictionary<SettingsType, bool>() {
            { SettingsType.AutoRefresh, false },
            { SettingsType.AutoRefreshInterval, false },
            { SettingsType.AutoUpdate, false },
            { SettingsType.SearchHistory, false },
            { SettingsType.ApplicationServerEnvironment, false},
            { SettingsType.CmsPreviewDebugModeOnly, false},
            { SettingsType.PrimaryLiveTileUrl, false},
            { SettingsType.LeagueLiveTileUrl, false},
            { SettingsType.PrimaryLiveTileTitle, false},
            { SettingsType.LeagueTileCmsMappings, false},
            { SettingsType.EnableLiveTiles, false},
        };

        public static SettingsManager Instance
        {
            get { return instance.Value; }
        }

        public static int DefaultRefreshInterval
        {
            // Returns the NeverRefresh entry, which starts at -1 and stays -1 because
            // ComputeRefreshInterval returns -1 for that mode.
            get { return currentRefreshIntervals[RefreshIntervalMode.NeverRefresh]; }
        }

        public static int SlowRefreshInterval
        {
            get { return currentRefreshIntervals[RefreshIntervalMode.SlowRefresh]; }
        }

        public static int MediumRefreshInterval
        {
            get { return currentRefreshIntervals[RefreshIntervalMode.MediumRefresh]; }
        }

        public static int FastRefreshInterval
        {
            get { return currentRefreshIntervals[RefreshIntervalMode.FastRefresh]; }
        }

        /// <summary>
        /// Returns the current interval for a mode, or -1, the same value NeverRefresh holds, for a
        /// mode with no entry.
        /// </summary>
        public static int GetRefreshInterval(RefreshIntervalMode mode)
        {
            if (currentRefreshIntervals.ContainsKey(mode))
            {
                return currentRefreshIntervals[mode];
            }

            return -1;
        }

        private SettingsManager()
        {
        }

        /// <summary>
        /// Persists the value to roaming storage and, only if that succeeds, updates the cache and
        /// marks it loaded; an unknown type or a failed roaming write returns false and leaves the
        /// cache unchanged.
        /// </summary>
        public bool TryWriteSetting(SettingsType type, object settingValue)
        {
            if (!IsValidSettingType(type))
            {
                return false;
            }

            bool isSuccess = false;

            RoamingDataManager roamingData = RoamingDataManager.Instance;
            isSuccess = roamingData.TryWriteSetting(setting[type], settingValue);
            if (isSuccess)
            {
                currentSetting[type] = settingValue;
                settingInitStatus[type] = true;

                // Only the refresh settings feed the interval table, so other writes leave it
                // alone.
                if (type == SettingsType.AutoRefresh || type == SettingsType.AutoRefreshInterval)
                {
                    // Loads the stored index into the cache if it has not been read yet.
                    object storedIndex;
                    TryReadSetting(SettingsType.AutoRefreshInterval, out storedIndex);
                    // Iterates a snapshot of the pairs so the loop does not enumerate the
                    // dictionary it writes to. Every mode is recomputed from the cached index, so
                    // writing AutoRefresh alone also rebuilds the whole table.
                    List<KeyValuePair<RefreshIntervalMode, int>> copy = new List<KeyValuePair<RefreshIntervalMode, int>>(currentRefreshIntervals);
                    foreach (KeyValuePair<RefreshIntervalMode, int> pair in copy)
                    {
                        currentRefreshIntervals[pair.Key] = ComputeRefreshInterval(pair.Key);
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns false only for a type IsValidSettingType rejects, with settingValue left as
        /// string.Empty; for every valid type it returns true, reading storage on the first call
        /// and the cache afterwards.
        /// </summary>
        public bool TryReadSetting(SettingsType type, out object settingValue)
        {
            settingValue = string.Empty;

            if (!IsValidSettingType(type))
            {
                return false;
            }

            if (settingInitStatus[type])
            {
                settingValue = currentSetting[type];
            }
            else
            {
                object value;
                // The server environment is not read from roaming storage here: its first read
                // takes the configured default, and only a later TryWriteSetting changes the
                // cached value for this instance.
                if (type == SettingsType.ApplicationServerEnvironment)
                {
                    value = GetDefaultSettingValue(type);
                }
                else
                {
                    RoamingDataManager roamingData = RoamingDataManager.Instance;
                    // A missing roaming value falls back to the default, and that default is then
                    // cached exactly as a stored value would be.
                    if (!roamingData.TryReadSetting(setting[type], out value))
                    {
                        value = GetDefaultSettingValue(type);
                    }
                }

                settingValue = value;
                currentSetting[type] = value;
                settingInitStatus[type] = true;
            }

            return true;
        }

        /// <summary>
        /// Always succeeds and returns the intervals array itself rather than a copy, so changes
        /// made through it alter what ComputeRefreshInterval reads.
        /// </summary>
        public bool TryGetIntervalList(out object interval)
        {
            interval = intervals;
            return true;
        }

        public IList<string> TryGetEnvironmentsList()
        {
            return SportsConfigurationManager.GetMiddleTierEnvList();
        }

        /// <summary>
        /// Resolves the cached or default environment name to a server URL through
        /// SportsConfigurationManager; the as cast yields null when the cached value is not a
        /// string.
        /// </summary>
        public string GetMiddleTierServer()
        {
            object settingValue;
            if (!TryReadSetting(SettingsType.ApplicationServerEnvironment, out settingValue))
            {
                settingValue = GetDefaultSettingValue(SettingsType.ApplicationServerEnvironment);
            }

            string env = settingValue as string;
            string url = SportsConfigurationManager.GetMiddleTierServer(env);

            return url;
        }

        /// <summary>
        /// Same environment lookup as GetMiddleTierServer, but resolves the tile server URL
        /// instead.
        /// </summary>
        public string GetMiddleTierTileServer()
        {
            object settingValue;
            if (!TryReadSetting(SettingsType.ApplicationServerEnvironment, out settingValue))
            {
                settingValue = GetDefaultSettingValue(SettingsType.ApplicationServerEnvironment);
            }

            string env = settingValue as string;
            string url = SportsConfigurationManager.GetMiddleTierTileServer(env);

            return url;
        }

        public bool IsAutoRefreshEnabled()
        {
            object settingValue;
            if (!TryReadSetting(SettingsType.AutoRefresh, out settingValue))
            {
                settingValue = GetDefaultSettingValue(SettingsType.AutoRefresh);
            }

            // Convert.ToBoolean accepts a bool from the cache or configuration as well as a string
            // such as True.
            return Convert.ToBoolean(settingValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Validity is judged by currentSetting's keys alone; the setting and settingInitStatus
        /// dictionaries are then indexed without their own checks.
        /// </summary>
        public bool IsValidSettingType(SettingsType type)
        {
            return currentSetting.ContainsKey(type);
        }

        /// <summary>
        /// Derives a mode's interval from the base value chosen by the cached AutoRefreshInterval
        /// index: slow is 50 times the base, medium 5 times, fast the base itself. With index 1 the
        /// base is 60, giving slow 3000, medium 300 and fast 60.
        /// </summary>
        private int ComputeRefreshInterval(RefreshIntervalMode mode)
        {
            int refreshInterval = -1;
            if (mode == RefreshIntervalMode.NeverRefresh)
            {
                return refreshInterval;
            }

            double refreshIntervalIndex = Convert.ToDouble(currentSetting[SettingsType.AutoRefreshInterval], CultureInfo.InvariantCulture);
            // The cached index must be 0, 1 or 2 to select an entry of intervals.
            int refreshIntervalValue = intervals[(uint)refreshIntervalIndex];

            switch (mode)
            {
                case RefreshIntervalMode.SlowRefresh:
                    refreshInterval = refreshIntervalValue * 50;
                    break;
                case RefreshIntervalMode.MediumRefresh:
                    refreshInterval = refreshIntervalValue * 5;
                    break;
                case RefreshIntervalMode.FastRefresh:
                    refreshInterval = refreshIntervalValue;
                    break;
                default:
                    refreshInterval = -1;
                    break;
            }

            return refreshInterval;
        }

        /// <summary>
        /// Supplies the fallback for a setting absent from roaming storage: four come from the
        /// custom configuration, the rest are constants, and any other type yields string.Empty.
        /// Each call for LeagueTileCmsMappings creates a new empty dictionary.
        /// </summary>
        private object GetDefaultSettingValue(SettingsType type)
        {
            object value = string.Empty;
            switch (type)
            {
                case SettingsType.AutoRefresh:
                    value = ConfigurationManager.Custom.GetBool("DefaultAutoRefreshSetting");
                    break;

                case SettingsType.AutoRefreshInterval:
                    value = ConfigurationManager.Custom.GetInt32("DefaultAutoRefreshIntervalIndex");
                    break;

                case SettingsType.AutoUpdate:
                    value = ConfigurationManager.Custom.GetBool("DefaultAutoUpdateSetting");
                    break;

                case SettingsType.SearchHistory:
                    value = ConfigurationManager.Custom.GetBool("DefaultSearchHistorySetting");
                    break;

                case SettingsType.ApplicationServerEnvironment:
                    value = ConfigurationManager.Custom.GetString("DefaultApplicationServerEnvironmentSetting");
                    break;

                case SettingsType.CmsPreviewDebugModeOnly:
                    value = false;
                    break;

                case SettingsType.EnableLiveTiles:
                    value = true;
                    break;

                case SettingsType.PrimaryLiveTileUrl:
                case SettingsType.LeagueLiveTileUrl:
                case SettingsType.PrimaryLiveTileTitle:
                    value = string.Empty;
                    break;

                case SettingsType.LeagueTileCmsMappings:
                    value = new Dictionary<string, string>(); 
                    break;

                default:
                    break;
            }

            return value;
        }
    
        ////*********Add Setting Parameter Below*********////
        
        public bool AutoRefresh
        {
            get
            {
                object val;
                bool result;
                // bool.TryParse on the value's text accepts a cached bool, which formats as True
                // or False, or a matching string; anything else reads as false.
                if (TryReadSetting(SettingsType.AutoRefresh, out val) && bool.TryParse(val.ToString(), out result))
                {
                    return result;
                }
                return false;
            }

            set
            {
                // The write result is discarded, so after a failed roaming write the getter keeps
                // returning the old value.
                TryWriteSetting(SettingsType.AutoRefresh, value);
            }
        }

        public bool CmsPreviewDebugModeOnly
        {
            get
            {
                object val;
                bool result;
                if (TryReadSetting(SettingsType.CmsPreviewDebugModeOnly, out val) && bool.TryParse(val.ToString(), out result))
                {
                    return result;
                }
                return false;
            }

            set
            {
                TryWriteSetting(SettingsType.CmsPreviewDebugModeOnly, value);
            }
        }

        /// <summary>
        /// Indicated whether live tiles are enabled.
        /// Stored as external to clear the live tiles in background agent if the setting is changed to disabled.
        /// </summary>
        public bool EnableLiveTiles
        {
            get
            {
                object val;
                bool result;
                if (TryReadSetting(SettingsType.EnableLiveTiles, out val) && bool.TryParse(val.ToString(), out result))
                {
                    return result;
                }
                return false;
            }

            set
            {
                // Routed through the mutex-guarded writer rather than calling TryWriteSetting
                // directly.
                WriteSettingSharedWithBackgroundAgent(SettingsType.EnableLiveTiles, value);
            }
        }

        /// <summary>
        /// Indicates the URL for the primary live tile
        /// Stored as external because of the background agent.
        /// </summary>
        public string PrimaryLiveTileUrl
        {
            get
            {
                return this.ReadSetting<string>(SettingsType.PrimaryLiveTileUrl, string.Empty);
            }

            set
            {
                WriteSettingSharedWithBackgroundAgent(SettingsType.PrimaryLiveTileUrl, value);
            }
        }

        /// <summary>
        /// Indicates the tile url containing the league for which tiles are pinned.
        /// </summary>
        public string LeagueLiveTileUrl
        {
            get
            {
                return this.ReadSetting<string>(SettingsType.LeagueLiveTileUrl, string.Empty);
            }

            set
            {
                WriteSettingSharedWithBackgroundAgent(SettingsType.LeagueLiveTileUrl, value);
            }
        }

        /// <summary>
        /// Indicates the title of the primary live tile
        /// </summary>
        public string PrimaryLiveTileTitle
        {
            get
            {
                return this.ReadSetting<string>(SettingsType.PrimaryLiveTileTitle, string.Empty);
            }

            set
            {
                WriteSettingSharedWithBackgroundAgent(SettingsType.PrimaryLiveTileTitle, value);
            }
        }

        /// <summary>
        /// TryReadSetting succeeds for every valid type, so defaultValue is returned only for an
        /// unknown type; the direct cast throws InvalidCastException if the cached object is not a
        /// T.
        /// </summary>
        private T ReadSetting<T>(SettingsType settingType, T defaultValue)
        {
            object val;
            if (TryReadSetting(settingType, out val))
            {
                return (T)val;
            }

            return defaultValue;
        }

        public Dictionary<string, string> LeagueTileCmsMappings
        {
            get
            {
                // A loaded mapping is returned as the cached instance itself, so changing it
                // alters the cache without writing to roaming storage.
                return this.ReadSetting<Dictionary<string, string>>(SettingsType.LeagueTileCmsMappings, new Dictionary<string, string>());
            }

            set
            {
                WriteSettingSharedWithBackgroundAgent(SettingsType.LeagueTileCmsMappings, value);
            }
        }

        /// <summary>
        /// Writes a setting which is also read by the background agent. Hence the setting write will be syncronized.
        /// </summary>
        /// <param name="settingType"></param>
        /// <param name="value"></param>
        private void WriteSettingSharedWithBackgroundAgent(SettingsType settingType, object value)
        {
            // Null values are rejected before the mutex is taken, so a null never reaches storage
            // or the cache.
            if (value == null)
            {
                throw new ArgumentNullException("WriteSettingSharedWithBackgroundAgent");
            }

            // Opens the mutex by name without initial ownership; WaitOne then blocks with no
            // timeout until the current holder releases it.
            Mutex liveTileMutex = new Mutex(false, LiveTileMutexId);
            liveTileMutex.WaitOne();

            // Any exception from the write is swallowed, so ReleaseMutex is always reached; the
            // write's success flag is also ignored.
            try
            {
                TryWriteSetting(settingType, value);
            }
            catch { }

            liveTileMutex.ReleaseMutex();
        }
    }
}

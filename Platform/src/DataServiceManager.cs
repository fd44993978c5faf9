/*
 * Holds the process-wide registry of configured data services, keyed by service id, along with a
 * persisted version parameter. The single instance is created lazily on first use of Instance; its
 * constructor loads the manifest and then reads the saved version value from isolated storage.
 * Readers go through GetQueryServiceInfo under a read lock, while LoadManifest and AddDataSource
 * change the registry under the write lock, so lookups never see a half-built map.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Platform.Configuration;
using System.IO.IsolatedStorage;

namespace Platform
{
    internal class DataServiceManager
    {
        #region Private members

        /// <summary>
        /// Lazy's default thread-safe mode runs the private constructor once even if several
        /// threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<DataServiceManager> instance = new Lazy<DataServiceManager>(() =>
        {
            return new DataServiceManager();
        });

        private readonly ReaderWriterLockSlim queryInfoLock = new ReaderWriterLockSlim();

        private const string versionParamKey = "dataserviceversionparam";

        private string versionParam;

        #endregion

        #region Private constructors

        private DataServiceManager()
        {
            this.queryServices = new Dictionary<string, QueryServiceInfo>();

            LoadManifest();

            //Retrieving the version parameter if it exist in the IsolatedStorageSettings
            string versionParam = null;
            // TryGetValue leaves versionParam null when nothing has been saved under the key.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<string>(versionParamKey, out versionParam);
            this.versionParam = versionParam;
        }

        #endregion

        #region Properties

        public static DataServiceManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        internal string VersionParam
        {
            get
            {
                return this.versionParam;
            }

            // A null assignment is ignored; an empty string clears both the field and the saved
            // setting, and any other value is kept in memory and saved in isolated storage under
            // versionParamKey.
            set
            {
                if (value != null)
                {
                    this.versionParam = value;

                    if (string.IsNullOrEmpty(this.versionParam))
                    {
                        IsolatedStorageSettings.ApplicationSettings.Remove(versionParamKey);
                    } else
                    {
                        IsolatedStorageSettings.ApplicationSettings[versionParamKey] = this.versionParam;
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for a null id or for an id that is not in the registry.
        /// </summary>
        public QueryServiceInfo GetQueryServiceInfo(string dataServiceId)
        {
            QueryServiceInfo qsi = null;

            this.queryInfoLock.EnterReadLock();
            try
            {
                if (dataServiceId != null && this.queryServices.ContainsKey(dataServiceId))
                {
                    this.queryServices.TryGetValue(dataServiceId, out qsi);
                }
            }
            finally
            {
                this.queryInfoLock.ExitReadLock();
            }

            return qsi;
        }

        /// <summary>
        /// Builds a fresh map from the manifest, skipping sources whose Id or UrlTemplate is blank,
        /// then swaps it in under the write lock so readers see either the old map or the new
        /// complete one; entries added earlier through AddDataSource are dropped by the swap. Two
        /// sources with the same Id make Dictionary.Add throw before the swap.
        /// </summary>
        public void LoadManifest()
        {
            Dictionary<string, QueryServiceInfo> queryServices = new Dictionary<string, QueryServiceInfo>();

            QueryServiceInfo qsi;
            DataSourceFormat dataFormat;
            foreach (Platform.Configuration.Manifest.DataSource ds in ConfigurationManager.Manifest.DataSources)
            {
                if (!string.IsNullOrWhiteSpace(ds.Id) && !string.IsNullOrWhiteSpace(ds.UrlTemplate))
                {
                    qsi = new QueryServiceInfo()
                        {
                            DataServiceId = ds.Id,
                            Enable = ds.Enable,
                            CacheId = ds.CacheId,
                            Method = ds.Type,
                            UrlTemplate = ds.UrlTemplate,
                            PayloadTemplate = ds.PayloadTemplate,
                            DisableVersionParam = ds.DisableVersionParam,
                            UseCookies = ds.UseCookies,
                            HonorServerExpiry = ds.HonorServerExpiry,
                            IgnorableErrorCodesForInstrumentation = ds.IgnorableErrorCodesForInstrumentation
                        };

                    // Any DataFormat text that does not parse to a DataSourceFormat, including
                    // null, falls back to GZip.
                    dataFormat = DataSourceFormat.GZip;
                    if (Enum.TryParse<DataSourceFormat>(ds.DataFormat, out dataFormat))
                    {
                        qsi.DataFormat = dataFormat;
                    } else
                    {
                        qsi.DataFormat = DataSourceFormat.GZip;
                    }

                    queryServices.Add(ds.Id, qsi);
                }
            }

            this.queryInfoLock.EnterWriteLock();
            try
            {
                this.queryServices = queryServices;
            }
            finally
            {
                this.queryInfoLock.ExitWriteLock();
            }
        }

        internal void AddDataSource(QueryServiceInfo qsInfo)
        {
            if (qsInfo != null)
            {
                this.queryInfoLock.EnterWriteLock();
                try
                {
                    // Dictionary.Add throws if the id is already registered, so an existing data
                    // source cannot be replaced this way.
                    this.queryServices.Add(qsInfo.DataServiceId, qsInfo);
                }
                finally
                {
                    this.queryInfoLock.ExitWriteLock();
                }
            }
        }

        internal Dictionary<string, QueryServiceInfo> queryServices;

        #endregion
    }
}

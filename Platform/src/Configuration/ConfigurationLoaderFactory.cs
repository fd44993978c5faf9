/*
 * Loads the binary configuration for a market by running a chain of loaders, falling back to a
 * second market when one is given. Each loader tries its own source and returns null when it finds
 * nothing, so the base class hands the request to the next loader, and the last loader throws if
 * nothing was found. The cache loader reads an entry keyed by a hash of the market string. The
 * package loader unzips the market's file from the app package and writes the raw bytes into the
 * same cache under that key, so a later cache read for the market succeeds.
 */
using Platform.Diagnostics;
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Platform.Utilities;

namespace Platform.Configuration
{
    internal static class ConfigurationLoaderFactory
    {
        private const string LocalConfigURI = "ms-appx:///LocalConfiguration";

        /// <summary>
        /// The chain is built from its end backwards because each loader receives its successor in
        /// its constructor. For market "a" and fallback "b" the order is cache(a), package(a),
        /// cache(b), package(b); with a null or empty fallback only the two loaders for "a" are
        /// built.
        /// </summary>
        public static IConfigurationLoader GetConfigurationLoader(string market, string fallbackMarket, ICache configurationCache)
        {
            IConfigurationLoader nextLoader = null;

            // If applicable, create the loaders for the fallback market.
            if (!string.IsNullOrEmpty(fallbackMarket))
            {
                nextLoader = new PackagedConfigurationLoader(fallbackMarket, configurationCache, null);
                nextLoader = new CachedConfigurationLoader(fallbackMarket, configurationCache, nextLoader);
            }

            // Create the loaders for the primary market.
            nextLoader = new PackagedConfigurationLoader(market, configurationCache, nextLoader);
            nextLoader = new CachedConfigurationLoader(market, configurationCache, nextLoader);

            // Return the initial loader to kick off the chain of events.
            return nextLoader;
        }

        private abstract class ConfigurationLoaderBase : IConfigurationLoader
        {
            /// <summary>
            /// A null successor marks the end of the chain.
            /// </summary>
            private readonly IConfigurationLoader _nextloader;
            protected string _market;
            /// <summary>
            /// Becomes true only after this loader's own LoadInternal has returned a file.
            /// </summary>
            private bool _configLoaded;

            public ConfigurationLoaderBase(string market, IConfigurationLoader nextLoader)
            {
                this._market = market;
                this._nextloader = nextLoader;
                this._configLoaded = false;
            }

            /// <summary>
            /// Walks down the chain to the first loader that loaded a file and reports its market.
            /// It returns an empty string before LoadAsync has succeeded, or when no loader in the
            /// chain was set.
            /// </summary>
            public string MarketLoaded
            {
                get
                {
                    if (this._configLoaded)
                    {
                        return this._market;
                    }
                    else if (this._nextloader != default(IConfigurationLoader))
                    {
                        return this._nextloader.MarketLoaded;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }

            /// <summary>
            /// A loader with a null market skips its own attempt and defers at once. The first
            /// non-null file ends the walk, so later loaders are never tried.
            /// </summary>
            public async Task<BinaryConfigurationFileItem> LoadAsync()
            {
                BinaryConfigurationFileItem configFile = null;
                // If we don't have a market to try to load, we're just a stub loader.
                // Therefore, don't even try -- call the next loader in the chain.
                if (this._market != null)
                {
                    // A loader returns "null" if it wasn't able to load
                    // the configuration, so the next loader gets a try.
                    configFile = await this.LoadInternal();
                }
                if (configFile != null)
                {
                    this._configLoaded = true;
                    return configFile;
                }
                else if (this._nextloader != null)
                {
                    return await this._nextloader.LoadAsync();
                }
                else
                {
                    // Reached only at the end of the chain, after every loader either returned
                    // null or had no market.
                    throw new PlatformException(PlatformExceptionCode.InvalidConfigurationFile);
                }
            }

            /// <summary>
            /// Implementations return null for "not found" instead of throwing, so that the chain
            /// can continue.
            /// </summary>
            protected abstract Task<BinaryConfigurationFileItem> LoadInternal();
        }

        private class CachedConfigurationLoader : ConfigurationLoaderBase
        {
            private readonly ICache _configCache;

            public CachedConfigurationLoader(string market, ICache configurationCache, IConfigurationLoader nextLoader)
                : base(market, nextLoader)
            {
                this._configCache = configurationCache;
            }

            protected async override Task<BinaryConfigurationFileItem> LoadInternal()
            {
                BinaryConfigurationFileItem configFile = null;
                // This is the same key the package loader writes under, which is how the two
                // loaders share entries.
                string hashedStoragePath = DataUtilities.ComputeHash(_market);
                if (this._configCache != null)
                {
                    // The cast requires the cache object to also implement ILocalDataCache;
                    // otherwise the InvalidCastException propagates out of LoadAsync.
                    var cacheResponse = await ((ILocalDataCache)this._configCache).ReadCacheEntryAsync(hashedStoragePath, default(CancellationToken));
                    if (cacheResponse != null)
                    {
                        configFile = BinaryConfigurationFile.Load(cacheResponse.ByteArray, false);
                    }
                }
                return configFile;
            }
        }

        private class PackagedConfigurationLoader : ConfigurationLoaderBase
        {
            private static readonly LogCategory classLogger = new LogCategory(typeof(PackagedConfigurationLoader));
            private readonly ICache _configCache;

            public PackagedConfigurationLoader(string market, ICache configurationCache, IConfigurationLoader nextLoader)
                : base(market, nextLoader)
            {
                this._configCache = configurationCache;
            }

            protected async override Task<BinaryConfigurationFileItem> LoadInternal()
            {
                string zipName = "Configuration";
                classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                    "Beginning loading configuration file for market '{0}'.", _market));

                BinaryConfigurationFileItem configFile = null;

                try
                {
                    // The archive is looked up as Configuration\Configuration.zip under the app's
                    // install folder.
                    var configurationZipFile = await Package.Current.InstalledLocation.GetFileAsync(Path.Combine(zipName, "Configuration.zip"));
                    // Each market is a separate entry in the archive, named after the market
                    // string plus ".abc".
                    var fileName = _market + ".abc";
                    var packagedStream = await configurationZipFile.OpenReadAsync();

                    Stream configurationStream = packagedStream.AsStreamForRead(0);
                    var configurationUnzipper = new UnZipper(configurationStream);
                    using (var zfstream = configurationUnzipper.GetFileStream(fileName))
                    {
                        // The whole entry is read into one buffer sized from the stream length,
                        // which is cast to int.
                        byte[] buffer = new byte[zfstream.Length];
                        zfstream.Read(buffer, 0, (int)zfstream.Length);

                        configFile = BinaryConfigurationFile.Load(buffer, false);

                        if (_configCache != null)
                        {
                            var hashedStoragePath = DataUtilities.ComputeHash(_market);

                            // The raw bytes are stored rather than the parsed file, because the
                            // cache loader parses them again itself.
                            await _configCache.WriteCacheEntryAsync(
                                hashedStoragePath,
                                ConfigurationLoaderFactory.LocalConfigURI,
                                buffer,
                                string.Empty,
                                null,
                                null,
                                false,
                                false);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure is caught and logged here, whether the archive or entry is
                    // missing, parsing fails or the cache write fails. If the cache write throws
                    // after parsing succeeded, configFile is already set, so the parsed file is
                    // still returned.
                    classLogger.Write(DiagnosticLogLevel.Warning, string.Format(CultureInfo.InvariantCulture,
                        "Configuration file not found within Configuration.bin: {0}\\{1}.abc", zipName, this._market));
                }

                classLogger.Write(DiagnosticLogLevel.Info, string.Format(CultureInfo.InvariantCulture,
                    "Finished loading configuration file for market '{0}'.", _market));
                
                // A null result sends the base class on to the next loader.
                return configFile;
            }
        }
    }
}

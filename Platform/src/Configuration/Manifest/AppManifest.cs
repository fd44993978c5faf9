/*
 * Reads the manifest dictionary into fixed properties when it is built. Each value comes through
 * the item's typed getters, so missing keys give null, false or empty lists. List entries that are
 * not dictionaries are skipped. Each remaining dictionary becomes a DataSource, Cache or Feature.
 * Networking and Prefetching are built from their sub-dictionaries, or from the empty one when
 * absent.
 */
namespace Platform.Configuration.Manifest
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The "Manifest" part of the configuration: the app's ids, its data sources, caches and
    /// features, and the networking and prefetching settings.
    /// </summary>
    public sealed class AppManifest
    {
        public AppManifest(DictionaryConfigurationItem item)
        {
            // With a null item every string reads null, every bool false and every list empty, and
            // the constructor still completes.
            item = item ?? DictionaryConfigurationItem.Empty;
            this.AppId = item.GetString("AppId");
            this.BingAppId = item.GetString("BingAppId");
            this.EnableFREForOfflineOnly = item.GetBool("EnableFREForOfflineOnly");
            this.LocalProviderFREOnly = item.GetBool("LocalProviderFREOnly");
            this.DataSources = Dictionaries(item.GetList("DataSources")).Select(dataSource => new DataSource(dataSource)).ToList();
            this.Caches = Dictionaries(item.GetList("Caches")).Select(cache => new Cache(cache)).ToList();
            this.Features = Dictionaries(item.GetList("Features")).Select(feature => new Feature(feature)).ToList();
            this.Networking = new Networking(item.GetDictionary("Networking"));
            this.Prefetching = new Prefetching(item.GetDictionary("Prefetching"));
        }

        public string AppId { get; private set; }

        public string BingAppId { get; private set; }

        public bool EnableFREForOfflineOnly { get; private set; }

        public bool LocalProviderFREOnly { get; private set; }

        public IList<DataSource> DataSources { get; private set; }

        public IList<Cache> Caches { get; private set; }

        public IList<Feature> Features { get; private set; }

        public Networking Networking { get; private set; }

        public Prefetching Prefetching { get; private set; }

        private static IEnumerable<DictionaryConfigurationItem> Dictionaries(ListConfigurationItem list)
        {
            // OfType drops entries that are not dictionaries, such as a string item in
            // DataSources, and drops nulls too, so the DataSource, Cache and Feature constructors,
            // which do not check their argument, never receive null.
            return list.OfType<DictionaryConfigurationItem>();
        }
    }
}

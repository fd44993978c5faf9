/*
 * Reads one data-source entry of the manifest into fixed properties. A missing or mistyped value
 * falls back to its default through the dictionary's typed getters. Most defaults are null, false
 * or 0, but Enable defaults to true and Type to "GET". The ignorable error codes are gathered into
 * a set so they can be looked up by code.
 */
namespace Platform.Configuration.Manifest
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A data source of the manifest: the URL template a QueryService fills and how its answers
    /// are cached.
    /// </summary>
    public sealed class DataSource
    {
        public DataSource(DictionaryConfigurationItem item)
        {
            this.Id = item.GetString("Id");
            // Absent means enabled, so only a bool item set to false turns a source off. A "false"
            // stored as a string item is not a bool item and also reads as true.
            this.Enable = item.GetBool("Enable", true);
            this.CacheId = item.GetString("CacheId");
            // A missing Type gives "GET"; any other string is kept as written, with no check of
            // its case or value.
            this.Type = item.GetString("Type", "GET");
            this.UrlTemplate = item.GetString("UrlTemplate");
            this.PayloadTemplate = item.GetString("PayloadTemplate");
            this.DisableVersionParam = item.GetBool("DisableVersionParam");
            this.UseCookies = item.GetBool("UseCookies");
            this.HonorServerExpiry = item.GetBool("HonorServerExpiry");
            this.DataFormat = item.GetString("DataFormat");
            // Only Int32 items are kept, and anything else in the list is dropped. Repeated codes
            // collapse into one entry of the set, and a missing list gives an empty set.
            this.IgnorableErrorCodesForInstrumentation = new HashSet<int>(
                item.GetList("IgnorableErrorCodesForInstrumentation").OfType<Int32ConfigurationItem>().Select(code => code.Value));
        }

        public string Id { get; private set; }

        public bool Enable { get; private set; }

        public string CacheId { get; private set; }

        /// <summary>
        /// Gets the HTTP method.
        /// </summary>
        public string Type { get; private set; }

        public string UrlTemplate { get; private set; }

        public string PayloadTemplate { get; private set; }

        public bool DisableVersionParam { get; private set; }

        public bool UseCookies { get; private set; }

        public bool HonorServerExpiry { get; private set; }

        /// <summary>
        /// Gets the name of a DataSourceFormat value.
        /// </summary>
        public string DataFormat { get; private set; }

        public HashSet<int> IgnorableErrorCodesForInstrumentation { get; private set; }
    }
}

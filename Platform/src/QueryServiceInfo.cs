/*
 * Holds the settings for one query service call: URL and payload templates, method, service and
 * cache identifiers, data format and on/off flags, all set within this assembly.
 */
using System.Collections.Generic;
using System.Collections;

namespace Platform
{
    internal class QueryServiceInfo
    {
        public string UrlTemplate { get; internal set; }
        public string PayloadTemplate { get; internal set; }
        public string Method { get; internal set; }
        public string DataServiceId { get; internal set; }
        public string CacheId { get; internal set; }
        public bool HonorServerExpiry { get; internal set; }
        public DataSourceFormat DataFormat { get; internal set; }
        public bool DisableVersionParam { get; internal set; }
        public bool Enable { get; internal set; }
        public bool UseCookies { get; internal set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter. It has no default value, so
        /// it stays null until assigned.
        /// </summary>
        public IEnumerable<int> IgnorableErrorCodesForInstrumentation { get; set; }
    }
}

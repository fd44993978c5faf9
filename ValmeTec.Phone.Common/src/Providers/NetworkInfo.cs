/*
 * Bundles what a query service call needs: the service for one datasource id, default options, URL
 * parameters and empty payload and transform slots. Every instance starts with the same market and
 * preview URL parameters, and the second constructor adds caller parameters on top of them.
 */
using System.Collections.Generic;
using Platform;
using Platform.DataServices;

namespace ValmeTec.Phone.Common.Providers
{
    /// <summary>
    /// Encapsulates Bedrock QueryService infrastructure: 
    /// QueryService object, options, URL parameters and payload parameters
    /// </summary>
    public sealed class NetworkInfo
    {
        public QueryService QueryService { get; private set; }

        public QueryServiceOptions QueryServiceOptions { get; private set; }

        public IDictionary<string, string> UrlParams { get; private set; }

        public IDictionary<string, string> PayloadParams { get; private set; }

        public IDataTransform DataTransformer { get; private set; }

        public NetworkInfo(string datasourceId)
        {
            QueryService = new QueryService(datasourceId);
            QueryServiceOptions = new QueryServiceOptions();
            // Both key casings are present because the default dictionary compares keys
            // case-sensitively, so "market" and "Market" are separate entries.
            UrlParams = new Dictionary<string, string>
                        {
                            {"market", "en-us"},
                            {"Market", "en-us"},
                            {"previewparams", ""},
                            {"previewString", ""}
                        };

            // Payload and transformer stay null, since their setters are private and no
            // constructor assigns them.
            PayloadParams = null;

            DataTransformer = null;
        }

        public NetworkInfo(string datasourceId, Dictionary<string, string> urlParams)
            : this(datasourceId)
        {
            foreach (var param in urlParams)
            {
                // Add throws on a key already present, so passing "market" or "previewString" here
                // fails rather than overriding the default.
                UrlParams.Add(param);
            }
        }
    }
}

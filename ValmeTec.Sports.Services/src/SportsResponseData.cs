using System;
using System.Runtime.Serialization;
using ValmeTec.Sports.Services.Models.Common;

namespace ValmeTec.Sports.Services
{    
    /// <summary>
    /// SportsResponseData class used by all modules to query for data over the internet or via cache. 
    /// This class ensures the data is sanitized and any shared computation(s) are ready over queried object(s)
    /// </summary>
    [KnownType(typeof(AllSportsPageDataModel))]
    public sealed class SportsResponseData
    {
        /// <summary>
        /// Data string (json) read of the query data for future deserialization to an expected object
        /// </summary>
        public string DataString { get; internal set; }

        /// <summary>
        /// Data object is the sanitized object for the query data with any shared metadata initialized
        /// This also ensures that there are no serialization or deserialization errors that might
        /// break the app at runtime
        /// </summary>
        public object DataObject { get; set; }

        /// <summary>
        /// IsCachedResponse is a boolean to communicate the data provider of this SportsResponseData is isolated
        /// storage cache vs offline network data
        /// </summary>
        public bool IsCachedResponse { get; internal set; }

        /// <summary>
        /// IsStaleResponse is a boolean to communicate the data in this SportsRsponseData is invalidated by the server.
        /// This is used by queriers to reload data at an appropraite time or to update UI after a certain point in time.
        /// </summary>
        public bool IsStaleResponse { get; internal set; }

        /// <summary>
        /// Gets the DateTimeOffse for the last updated time.
        /// </summary>
        public DateTimeOffset LastUpdateTime { get; internal set; }

        /// <summary>
        /// ServerResponseNotModified is set when server rerturns HTTP Response code "NotModified"
        /// </summary>
        public bool ServerResponseNotModified { get; set; }

        /// <summary>
        /// ProgressResponseNotModified is set when the progress response is reported as not modified.
        /// </summary>
        public bool ProgressResponseNotModified { get; set; }

        /// <summary>
        /// Set when response failed due to server commincation failure
        /// </summary>
        public bool ResponseFailed { get; set; }

        /// <summary>
        /// Gets the etag for the SportsReponseData.
        /// </summary>
        public string Etag { get; set; }

        /// <summary>
        /// Gets the requested URL for the sports response.
        /// </summary>
        public string RequestUrl { get; set; }

        /// <summary>
        /// Gets the Max Age control used for cache control header.
        /// </summary>
        public string MaxAge { get; set; }

        /// <summary>
        /// False until a loader marks the response usable; the constructor starts it invalid.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// SportsResponseData constructor for SportsResponseData
        /// </summary>
        public SportsResponseData()
        {
            // The timestamp is stored in UTC so comparisons with server times do not depend on the
            // device time zone.
            this.LastUpdateTime = DateTimeOffset.Now.ToUniversalTime();
            this.DataObject = null;
            // Strings start empty rather than null so consumers can read them without null checks.
            this.DataString = String.Empty;
            this.RequestUrl = string.Empty;
            this.Etag = string.Empty;
            this.MaxAge = string.Empty;
            this.IsValid = false;
        }
    }
}

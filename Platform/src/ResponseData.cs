using System;
using System.Collections.Generic;
using System.IO;

namespace Platform
{
    /// <summary>
    /// Represents the response of a query
    /// </summary>
    public sealed class ResponseData
    {
        /// <summary>
        /// Occurs when a <code>ResponseData</code> is ready to be used
        /// </summary>
        internal event EventHandler<DataServices.ResponseDataDoneEventArgs> ResponseDataDone;

        /// <summary>
        /// Creates an instance of ResponseData
        /// </summary>
        public ResponseData()
        {
            // Stored in UTC so comparisons with other UTC times do not depend on the device's time
            // zone.
            this.LastUpdateTime = DateTimeOffset.Now.ToUniversalTime();
            // Starts as an empty string rather than null, so comparisons on it need no null check.
            this.ResponseId = string.Empty;
        }

        /// <summary>
        /// Gets or sets the content as a byte array. This property can be used
        /// if the response is of contentType "image/*" or "application/*"
        /// </summary>
        public byte[] DataByteArray { get; internal set; }

        /// <summary>
        /// Gets or sets the contets of the <code>InputSource</code> as a <code>string</code>
        /// </summary>
        public string DataString { get; internal set; }


        /// <summary>
        /// Gets or sets the actual data object for the response.
        /// All exchanges between services/clients will happen with ORef and no services or channels will
        /// actually deserialize the data to an object.
        /// The actual object is deserialized lazily only when needed and then cached for future use.
        /// </summary>
        public object DataObject { get; set; }

        /// <summary>
        /// Gets or sets the actual data object list for the response.
        /// All exchanges between services/clients will happen with ORef and no services or channels will
        /// actually deserialize the data to an object.
        /// The actual object is deserialized lazily only when needed and then cached for future use.
        /// </summary>
        public IList<object> DataObjectList { get; set; }

        /// <summary>
        /// Gets or sets the actual data objects in a dictionary for the response.
        /// All exchanges between services/clients will happen with ORef and no services or channels will
        /// actually deserialize the data to an object.
        /// The actual dictionary is deserialized lazily only when needed and then cached for future use.
        /// </summary>
        public IDictionary<object, object> DataObjectDictionary { get; set; }

        /// <summary>
        /// Gets or sets the value of whether the response is provided from an in-memory
        /// cache because the query service decided that the cached response was still
        /// fresh and the same request was not re-issued
        /// </summary>
        public bool IsCachedResponse { get; internal set; }

        /// <summary>
        /// Gets or sets the value of whether the response while provided from the local cache,
        /// is stale i.e. past it's cache-control settings
        /// </summary>
        public bool IsStaleResponse { get; internal set; }

        /// <summary>
        /// Gets or sets the value of whether the response was a local response i.e. not off the
        /// network. This could either mean that it is provided from the in memory cache or from
        /// local storage or both.
        /// </summary>
        public bool IsLocalResponse { get; internal set; }

        /// <summary>
        /// Gets or sets the value of whether the network was offline at the time that the response
        /// was fetched and hence this is a locally provided response even though it may have been stale.
        /// </summary>
        public bool WasNetworkOffline { get; internal set; }

        /// <summary>
        /// Gets the value of the last time the resource was updated.
        /// </summary>
        public DateTimeOffset LastUpdateTime { get; internal set; }

        /// <summary>
        /// Gets or sets the value of whether the server had no updates since the last sync.
        /// This is valid only if the query services is checking to see if the server was modified
        /// using the IfModifiedSince HTTP conditional GET.
        /// If this is true, the data inside this <code>ResponseData</code> is already contained
        /// in our cache and we need no parsing/transforming at this point
        /// </summary>
        public bool ServerResponseNotModified { get; set; }

        /// <summary>
        /// Gets or sets the value of whether the response failed and hence the 
        /// response data does not have the requested information but rather has
        /// an error message in it
        /// </summary>
        public bool ResponseFailed { get; set; }


        /// <summary>
        /// Gets or sets the content type of the response stream.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the memory stream to which the entire response data was downloaded.
        /// In case of a web request and if the request was not a conditional one and had failed, this stream will
        /// contain the response from the server, which could have an error sheet in it.
        /// In case of successfully returning one ResponseData every request would have created only one Task and hence
        /// the stream (and consequently the ms) returned by the data providers would be the entire response.
        /// Hence the response stream returned by the Query Service will always contain the entire data of the request.
        /// </summary>
        public MemoryStream Stream { get; set; }

        /// <summary>
        /// Gets the ID for the response instance which is used 
        /// by classes that interact with the query service
        /// to differentiate responses belonging to the same token
        /// </summary>
        public string ResponseId { get; internal set; }

        /// <summary>
        /// Gets the token for the request again used to differntiate 
        /// requests for the same resource being handled by different requesters
        /// </summary>
        public string Token { get; internal set; }

        /// <summary>
        /// Gets the ID of the bundle that the response belongs to
        /// </summary>
        public string BundleId { get; internal set; }

        /// <summary>
        /// Method to call once the response object has been delivered
        /// and is done being used (i.e read, added to cache etc)
        /// and can be disposed to free-up resources
        /// </summary>
        public void Done()
        {
            // Nothing happens when no handler is attached, so calling Done on an unsubscribed
            // response is harmless.
            if (ResponseDataDone != null)
            {
                // The event arguments carry only bundle id, token and failure flag, not the
                // response itself.
                this.ResponseDataDone(this,
                    new Platform.DataServices.ResponseDataDoneEventArgs(this.BundleId,
                        this.Token,
                        this.ResponseFailed));
            }
        }

        /// <summary>
        /// Creates a copy of ResponseData
        /// </summary>
        /// <returns>The copy</returns>
        public ResponseData Clone()
        {
            // A shallow copy: the byte array, data objects, list, dictionary and Stream are the
            // same instances, so disposing or changing them through the clone also affects the
            // original.
            ResponseData cloneResp = new ResponseData();
            cloneResp.BundleId = this.BundleId;
            cloneResp.ContentType = this.ContentType;
            cloneResp.DataByteArray = this.DataByteArray;
            cloneResp.DataObject = this.DataObject;
            cloneResp.DataObjectDictionary = this.DataObjectDictionary;
            cloneResp.DataObjectList = this.DataObjectList;
            cloneResp.DataString = this.DataString;
            cloneResp.IsCachedResponse = this.IsCachedResponse;
            cloneResp.IsLocalResponse = this.IsLocalResponse;
            cloneResp.IsStaleResponse = this.IsStaleResponse;
            cloneResp.LastUpdateTime = this.LastUpdateTime;
            cloneResp.DataString = this.DataString;
            // The clone shares the original's Done subscribers, so calling Done on either notifies
            // the same handlers.
            cloneResp.ResponseDataDone = this.ResponseDataDone;
            cloneResp.ResponseFailed = this.ResponseFailed;
            cloneResp.ResponseId = this.ResponseId;
            cloneResp.ServerResponseNotModified = this.ServerResponseNotModified;
            cloneResp.Stream = this.Stream;
            cloneResp.Token = this.Token;
            cloneResp.WasNetworkOffline = this.WasNetworkOffline;
            return cloneResp;
        }
    }
}

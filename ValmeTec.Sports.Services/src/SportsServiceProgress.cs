using Platform;
using Platform.DataServices;


namespace ValmeTec.Sports.Services
{
    /// <summary>
    /// SportsServiceProgress returns runtime debugging information. This class might 
    /// extended to return more details about the underlying object as needed for debugging
    /// in the future.
    /// </summary>
    public sealed class SportsServiceProgress
    {
        public SportsServiceProgress()
        {
            // The message starts empty rather than null; the status keeps its enum default.
            this.Message = string.Empty;
        }

        /// <summary>
        /// Copies the message, status and cached response from the query progress; ModelResponse is
        /// left for the caller to set.
        /// </summary>
        public SportsServiceProgress(QueryServiceProgress progress)
        {
            this.Message = progress.Message;
            this.StatusCode = progress.StatusCode;
            this.CachedResponse = progress.CachedResponse;
        }
        public string Message { get; private set; }
        public QueryServiceStatusCode StatusCode { get; private set; }
        public ResponseData CachedResponse { get; private set; }
        public object ModelResponse { get; set; }
    }
}

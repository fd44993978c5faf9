using Platform;

namespace ValmeTec.Sports.Services.TypeDefs
{
    /// <summary>
    /// This is used for viewer auth responses, to test if the current user/app is whitelisted.
    /// </summary>
    public sealed class AuthDeniedResponse
    {
        /// <summary>
        /// This sports app is whitelisted to send audit data if this returns PlatformExceptionCode.OK
        /// 
        /// If the requesting app is not on the whitelist, this returns PlatformExceptionCode.NetworkFailure403HttpStatusCode (access denied).
        /// </summary>
        public PlatformExceptionCode ResponseCode
        {
            // Always AuthDenied, whatever the caller or app.
            get
            {
                // Hard-coded to auth-denied (don't want accidental whitelisting)
                return PlatformExceptionCode.NetworkFailure403HttpStatusCode;
            }
        }

        /// <summary>
        /// Check this value if the network response was unsuccessful.
        /// If the data contained in this container is corrupt or incomplete, 
        /// then it will be set to false and all metadata contained within this container will 
        /// reflect default values.
        /// </summary>
        public bool IsValid
        {
            // Always false, so callers always treat this response as invalid.
            get 
            {
                // Hard-coded to invalid response (don't want accidental whitelisting)
                return false;
            }
        }
    }
}

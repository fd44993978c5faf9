namespace System.Net
{
    /// <summary>
    /// This is an empty class just to avoid compile error until we resolve how to handle credentials.
    /// </summary>
    public class CredentialCache : ICredentials
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialCache"/> class.
        /// </summary>
        public CredentialCache()
        {
        }

        /// <summary>
        /// Gets the default network credentials.
        /// </summary>
        /// <value>The network credentials.</value>
        public static ICredentials DefaultCredentials
        {
            get
            {
                // Each read returns a new, empty credential, not a cached one.
                return new NetworkCredential();
            }
        }

        /// <summary>
        /// Gets the default network credentials.
        /// </summary>
        /// <value>The network credentials.</value>
        public static NetworkCredential DefaultNetworkCredentials
        {
            get
            {
                // Each read returns a new, empty credential, so callers must not rely on reference
                // equality between reads.
                return new NetworkCredential();
            }
        }

        /// <summary>
        /// Adds the specified URI prefix.
        /// </summary>
        /// <param name="uriPrefix">The URI prefix.</param>
        /// <param name="authType">Type of the auth.</param>
        /// <param name="cred">The cred.</param>
        public void Add(Uri uriPrefix, string authType, NetworkCredential cred)
        {
            // Do nothing for now
        }

        /// <summary>
        /// Adds the specified host.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="authenticationType">Type of the authentication.</param>
        /// <param name="credential">The credential.</param>
        public void Add(string host, int port, string authenticationType, NetworkCredential credential)
        {
            // Do nothing for now
        }

        /// <summary>
        /// Gets the credential.
        /// </summary>
        /// <param name="uriPrefix">The URI prefix.</param>
        /// <param name="authType">Type of the auth.</param>
        /// <returns>The credential.</returns>
        public NetworkCredential GetCredential(Uri uriPrefix, string authType)
        {
            // Every prefix and auth type gets the same empty credential. The Add and Remove calls
            // do not affect what this returns.
            return CredentialCache.DefaultNetworkCredentials;
        }

        /// <summary>
        /// Gets the credential.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="authenticationType">Type of the authentication.</param>
        /// <returns>The credential.</returns>
        public NetworkCredential GetCredential(string host, int port, string authenticationType)
        {
            // The same empty credential comes back whatever host, port or scheme is asked for.
            return CredentialCache.DefaultNetworkCredentials;
        }

        /// <summary>
        /// Removes the specified URI prefix.
        /// </summary>
        /// <param name="uriPrefix">The URI prefix.</param>
        /// <param name="authType">Type of the auth.</param>
        public void Remove(Uri uriPrefix, string authType)
        {
            // Do nothing for now
        }

        /// <summary>
        /// Removes the specified host.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="port">The port.</param>
        /// <param name="authenticationType">Type of the authentication.</param>
        public void Remove(string host, int port, string authenticationType)
        {
            // Do nothing for now
        }
    }
}

/*
 * An IWebProxy that bypasses every host, so requests go straight to their destination.
 */
using System;
using System.Net;

namespace Platform.Networking
{
    internal class DefaultWebProxy : IWebProxy
    {
        public ICredentials Credentials
        {
            get; set;
        }

        public DefaultWebProxy()
        {
            // Credentials starts as an empty NetworkCredential rather than null.
            Credentials = new NetworkCredential();
        }

        public Uri GetProxy(Uri destination)
        {
            return destination;
        }

        public bool IsBypassed(Uri host)
        {
            return true;
        }
    }
}

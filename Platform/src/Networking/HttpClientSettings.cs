/*
 * Holds HTTP client options and gives them equality, so two instances with the same options
 * compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Platform.Networking
{
    internal class HttpClientSettings
    {
        public bool UseCookies { get; set; }
        public IWebProxy Proxy { get; set; }
        public ICredentials Credentials { get; set; }
        public TimeSpan Timeout { get; set; }
        public HashSet<int> IgnorableErrorCodesForInstrumentation { get; set; }

        private static Random randGen = new Random();

        /// <summary>
        /// Masks are drawn once per process from an unseeded Random, so hash codes differ between
        /// runs and must not be persisted.
        /// </summary>
        private static int UseCookiesTrueMask = randGen.Next();
        private static int UseCookiesFalseMask = randGen.Next();
        private static int ProxyNullMask = randGen.Next();
        private static int CredentialsNullMask = randGen.Next();

        public override int GetHashCode()
        {
            // XOR of per-field hashes; a null Proxy or Credentials contributes a fixed mask, while
            // a null error-code set contributes 0.
            return
                (UseCookies ? UseCookiesTrueMask : UseCookiesFalseMask) ^
                (Proxy != null ? Proxy.GetHashCode() : ProxyNullMask) ^
                (Credentials != null ? Credentials.GetHashCode() : CredentialsNullMask) ^
                Timeout.GetHashCode() ^
                (IgnorableErrorCodesForInstrumentation != null ? IgnorableErrorCodesForInstrumentation.GetHashCode() : 0);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HttpClientSettings);
        }

        public bool Equals(HttpClientSettings obj)
        {
            // Proxy, Credentials and the error-code set are compared by reference, so two distinct
            // HashSets holding identical codes are unequal.
            return obj != null &&
                    obj.UseCookies == this.UseCookies &&
                    obj.Proxy == this.Proxy &&
                    obj.Credentials == this.Credentials &&
                    obj.Timeout == this.Timeout &&
                    obj.IgnorableErrorCodesForInstrumentation == this.IgnorableErrorCodesForInstrumentation;
        }
    }
}

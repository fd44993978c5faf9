namespace Platform.Networking
{
    using Platform.Configuration;
    using Platform.Globalization;
    using System;
    using System.Collections.Generic;
    using Windows.Networking;
    using Windows.Networking.Sockets;


    /// <summary>
    /// Handle Dns prefetch
    /// </summary>
    internal class DnsPrefetcher
    {
        /// <summary>
        /// The instance
        /// </summary>
        private static readonly Lazy<DnsPrefetcher> instance = new Lazy<DnsPrefetcher>(() => new DnsPrefetcher());

        /// <summary>
        /// Gets the prefetch port.
        /// </summary>
        public static string Port
        {
            get
            {
                // This value is passed as the service name when resolving endpoints. The call is
                // only made to warm up DNS.
                return "7";
            }
        }

        /// <summary>
        /// Gets the prefetch host list.
        /// </summary>        
        public IList<string> PrefetchHostList { get; private set; }

        /// <summary>
        /// Gets the DNS prefetcher instance
        /// </summary>        
        public static DnsPrefetcher Instance
        {
            // A single instance is created lazily and in a thread-safe way, and the host list is
            // built on first access.
            get { return instance.Value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsPrefetcher" /> class.
        /// </summary>
        private DnsPrefetcher()
        {
            this.Reinitialize();
        }

        /// <summary>
        /// Reinitializes this DnsPrefetcher instance to use the current market.
        /// </summary>
        public void Reinitialize()
        {
            // A new list replaces the old one, so hosts added with AddHost before a reinitialize
            // are lost.
            this.PrefetchHostList = new List<string>();
            ListConfigurationItem hostList = Platform.Configuration.ConfigurationManager.Custom.GetList("PrefetchDnsHostList");
            for (int index = 0, count = hostList.Count; index < count; index++)
            {
                string newHost = hostList.GetString(index);
                if (!string.IsNullOrEmpty(newHost))
                {
                    // Every "{market}" placeholder is replaced with the market current at this
                    // moment. Call Reinitialize after the market changes.
                    newHost = newHost.Replace("{market}", Marketization.GetCurrentMarket());
                    this.PrefetchHostList.Add(newHost);
                }
            }
        }

        /// <summary>
        /// Add host to prefetch list
        /// </summary>
        /// <param name="host">The host to add</param>
        public void AddHost(string host)
        {
            // No check is made for duplicates or null. A null host makes the HostName constructor
            // throw during prefetch, and that is swallowed there.
            this.PrefetchHostList.Add(host);
        }

        /// <summary>
        /// Kick off the DNS prefetch on a thread pool enter.
        /// </summary>
        public void KickOffPrefetchDataSourceDns()
        {
            // Any exception, including a bad host name, ends the loop early. The hosts after it
            // are not prefetched.
            try
            {
                foreach (string host in this.PrefetchHostList)
                {
                    new DatagramSocket();
                    HostName hostName = new HostName(host);
                    // The async result is never awaited, so this only starts resolution. Failures
                    // that happen later are not seen here.
                    DatagramSocket.GetEndpointPairsAsync(hostName, DnsPrefetcher.Port);
                }
            }
            catch (Exception)
            {
                // Prefetch failures are ignored.
            }
        }
    }
}

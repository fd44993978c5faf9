namespace Platform.Networking
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using DataServices;

    using Configuration;
    using Diagnostics;

    /// <summary>
    /// A network provider built by extending the regular network provider. This one will return random responses, errors etc for
    /// random UX testing. 
    /// </summary>
    internal class RandomNetworkProvider : NetworkProvider
    {
        public RandomNetworkProvider()
        {
        }

        /// <summary>
        /// This methods sends the request to the service and returns the response.
        /// </summary>
        /// <param name="dataProviderRequest">The request object.</param>
        /// <param name="progress">The interface object to report progress.</param>
        /// <param name="previousETag">Previous successful data-provider's ETag.</param>
        /// <param name="lastModifiedDateTimeOffset">data-provider's last modified date time offset</param>
        /// <param name="cancel">Cancellation Token.</param>
        public override async Task<DataProviderResponse> GetProviderResponseAsync(
                DataProviderRequest dataProviderRequest,
                IProgress<QueryServiceProgress> progress,
                string previousETag,
                Nullable<DateTimeOffset> lastModifiedDateTimeOffset,
                CancellationToken cancel = default(CancellationToken))
        {
            // The timeout is only replaced when "IsTimeoutRandom" is set in the "RandomNetwork"
            // settings; otherwise the request goes to the base provider unchanged.
            if (ConfigurationManager.Custom.GetDictionary("RandomNetwork").GetBool("IsTimeoutRandom"))
            {
                DateTime timeOfDayNow = DateTime.Now;
                // Seeding from the current millisecond gives only 1000 possible sequences, and
                // calls within the same millisecond produce the same value.
                Random random = new Random(timeOfDayNow.Millisecond);
                // Random.Next excludes the upper bound, so with the defaults the timeout falls in
                // 0 to 119 seconds, and it throws if TimeoutMax is less than TimeoutMin.
                dataProviderRequest.TimeoutInSeconds = random.Next(ConfigurationManager.Custom.GetDictionary("RandomNetwork").GetInt32("TimeoutMin", 0), ConfigurationManager.Custom.GetDictionary("RandomNetwork").GetInt32("TimeoutMax", 120));
            }   

            return await base.GetProviderResponseAsync(dataProviderRequest, progress, previousETag, lastModifiedDateTimeOffset, cancel);
        }

        public override bool IsConnected()
        {
            Random random = new Random(DateTime.Now.Millisecond);
            int randomNumber = random.Next(0, 100);
            // The "Connection" setting is a percentage: with the default 30, values 0 to 29 of the
            // 0 to 99 range count as connected, about 30% of calls.
            return randomNumber < ConfigurationManager.Custom.GetDictionary("RandomNetwork").GetInt32("Connection", 30);   
        }

        public override bool HasGoodConnectivity()
        {
            Random random = new Random(DateTime.Now.Millisecond);
            int randomNumber = random.Next(0, 100);
            // The "GoodConnectivity" setting works the same way as "Connection"; the default 50
            // reports good connectivity on roughly half of the calls.
            return randomNumber < ConfigurationManager.Custom.GetDictionary("RandomNetwork").GetInt32("GoodConnectivity", 50);
        }
    }
}

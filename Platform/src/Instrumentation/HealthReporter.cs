/*
 * Sends a lightweight health ping over HTTP from a thread-pool work item. SaveConfigValuesForLater
 * copies the throttle and endpoint from configuration into isolated-storage settings, and
 * DoSendReport reads them back from there, falling back to a throttle of 1 and a built-in URL
 * template when they are absent. A throttle check derived from the product id decides whether this
 * install pings at all, and failures are logged rather than thrown.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Threading.Tasks;
using Platform.Configuration;
using Platform.Globalization;
using Platform.Diagnostics;
using Windows.System.Threading;

namespace Platform.Instrumentation
{
    internal class HealthReporter
    {
        private const string throttleKey = "HealthPingThrottling";
        private const string pingKey = "HealthPingEndpoint";
        private static LogCategory classLogger = new LogCategory(typeof(Platform.DataServices.QueryServiceOperation));

        public HealthReporter() { }

        public async Task SendReport()
        {
            // RunAsync completes when the handler returns, and the async void handler returns at
            // its first pending await, so awaiting this does not wait for the HTTP request.
            await ThreadPool.RunAsync(this.DoSendReport);
        }

        public void SaveConfigValuesForLater()
        {
            // The throttle defaults to 1 when not configured, which lets every install ping.
            IsolatedStorageSettings.ApplicationSettings[throttleKey] = ConfigurationManager.Custom.GetInt32(throttleKey, 1);
            IsolatedStorageSettings.ApplicationSettings[pingKey] = ConfigurationManager.Custom.GetString(pingKey);
        }

        // XORs the four 32-bit words of the ProductId
        // and pings only when the result is a multiple of the throttle value.
        private bool IsThrottledAway(int throttle)
        {
            bool isThrottledAway = false;
            byte[] productIdBytes = Platform.Configuration.AppPackageManifest.ProductID.ToByteArray();
            uint a = BitConverter.ToUInt32(productIdBytes, 0);
            uint b = BitConverter.ToUInt32(productIdBytes, 4);
            uint c = BitConverter.ToUInt32(productIdBytes, 8);
            uint d = BitConverter.ToUInt32(productIdBytes, 12);
            // The product id is fixed for the app, so a given throttle gives the same answer on
            // every run.
            uint throttleBase = a ^ b ^ c ^ d;
            
            // Pings when the XOR value divides evenly, e.g. base 10 pings with throttle 5 and is
            // throttled away with throttle 4; a throttle of 1 never throttles, and 0 blocks every
            // ping.
            if (throttle != 0)
            {
                isThrottledAway = (throttleBase % throttle != 0) ? true : false;
            }
            else
            {
                isThrottledAway = true;
            }

            classLogger.WriteVerboseDelegate(
                () => string.Format(CultureInfo.InvariantCulture, "Throttle check. Throttle base: {0}, throttle: {1} - Is throttled away: {2}", throttleBase, throttle, isThrottledAway));

            return isThrottledAway;
        }

        private async void DoSendReport(Windows.Foundation.IAsyncAction a)
        {
            try
            {
                if (!Process.IsHealthPingEnabled())
                {
                    classLogger.Write(DiagnosticLogLevel.Info, "HealthPingEndpoint is either null or empty. SendReport task will not be executed.");
                    return;
                }

                int throttle = 1;
                object throttleTemp;
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(throttleKey, out throttleTemp))
                {
                    try
                    {
                        // Unboxing needs a stored int exactly; any other stored type throws, and
                        // the default of 1 is kept.
                        throttle = (int)throttleTemp;
                    }
                    catch (InvalidCastException e)
                    {
                        // Ignore the InvalidCastException, use the default value.
                        classLogger.WriteExceptionDelegate(() => e.ToString()); 
                    }
                }

                if (this.IsThrottledAway(throttle))
                {
                    return;
                }

                string healthPingUrl = null;
                object healthPingUrlTemp;
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue(pingKey, out healthPingUrlTemp))
                {
                    // A non-string value becomes null and so falls back to the template below.
                    healthPingUrl = healthPingUrlTemp as string;
                }

                if (string.IsNullOrEmpty(healthPingUrl))
                {
                    healthPingUrl = "http://health.example/ping?a=Health&appname={0}&appver={1}&apparch={2}&mkt={3}&uniqueId={4}";
                }

                string appid = ConfigurationManager.Manifest.AppId;
                if (string.IsNullOrEmpty(appid))
                {
                    appid = "PhoneApp";
                }

                string architecture = "Arm";

                // Any stored template must use indexes {0} to {4} in this order: app id, version,
                // architecture, market, unique id; a higher index throws FormatException, which
                // the outer catch logs.
                string pingUrl = string.Format(
                    CultureInfo.InvariantCulture,
                    healthPingUrl,
                    appid,
                    DataUtilities.GetAppVersionString(),
                    architecture,
                    Marketization.GetCurrentMarket(),
                    Guid.NewGuid() // Give a unique id to avoid http caching.
                );

                using (HttpClient httpClient = new HttpClient())
                {
                    // The response is not inspected; only a thrown exception is recorded.
                    await httpClient.GetAsync(pingUrl);

                    // Just need to make the call nice and safe, we don't use the response
                    // message for anything.
                }
            }
            catch (Exception e)
            {
                classLogger.WriteExceptionDelegate(() => e.ToString()); // Catch all for any errors, we don't want exceptions coming out of async methods.
            }
        }
    }
}

/*
 * Supplies the telemetry library with host details: CEIP is reported as enabled, the app as not
 * embargoed, the market comes from Marketization, and local settings live in the application's
 * isolated-storage settings.
 */
using System.IO.IsolatedStorage;
using Platform.Globalization;
using Microsoft.Telemetry;

namespace Platform.Instrumentation
{
    public class AppServices : IAppServices
    {
        public CEIPStatus CEIP
        {
            get
            {
                return CEIPStatus.Enabled;
            }
        }

        public string GetMarket()
        {
            return Marketization.GetCurrentMarket();
        }

        public bool IsEmbargoed
        {
            get
            {
                return false;
            }
        }

        public void SaveLocalSettings()
        {
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        public void SetLocalSetting(string name, object setting)
        {
            // Changes only the in-memory settings; they are written to storage when
            // SaveLocalSettings runs.
            IsolatedStorageSettings.ApplicationSettings[name] = setting;
        }

        public bool TryGetLocalSetting(string name, out object setting)
        {
            return IsolatedStorageSettings.ApplicationSettings.TryGetValue(name, out setting);
        }
    }
}

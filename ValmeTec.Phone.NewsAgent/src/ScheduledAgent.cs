/*
 * Runs as a scheduled background task that, unless a stored setting turns it off, rebuilds the
 * app's primary live tile from a feed address read from application settings, falling back to a
 * fixed address. A named mutex is held around the settings reads and the tile update, so other
 * code waiting on the same name does not overlap with it. Start, end and any exception are written
 * to application settings through Log, and NotifyComplete is called after the finally block.
 */
using System;
using ValmeTec.Phone.NewsAgent;
using BackgroundServices;
using Microsoft.Phone.Scheduler;
using System.IO.IsolatedStorage;
using System.Windows.Media;
using System.Threading;

namespace ValmeTec.Phone.NewsAgent
{
    /// <summary>
    /// Background agent that refreshes the primary live tile of the news app.
    /// </summary>
    public class ScheduledAgent : ValmeTecPhoneScheduledAgent
    {
        /// <summary>
        /// Keeps only the latest entry per key: any earlier value is removed before the timestamped
        /// message is added, and settings are saved at once so the entry persists.
        /// </summary>
        private void Log(string key, string mesage)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            if (settings.Contains(key))
            {
                settings.Remove(key);
            }

            settings.Add(key, string.Format("{0} - {1}", DateTime.Now.ToString(), mesage));
            settings.Save();
        }

        protected override void OnInvoke(ScheduledTask task)
        {
            Log("START-AGENT", "starting agent");
            // Created without initial ownership; the shared name lets another process wait on the
            // same lock.
            Mutex mutex = new Mutex(false, "news.livetile");
          
            base.OnInvoke(task);

            try
            {
                mutex.WaitOne();

                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                string pinnedDefaultLivetileDataUrl = "http://en-us.valmetec-rf.msn.com/cg/v5/en-us/news/todaymin.js";
                // TryGetValue overwrites the out variable, so the default is assigned again when
                // the key is absent.
                if (!settings.TryGetValue("AGENT-LIVETILEURL", out pinnedDefaultLivetileDataUrl))
                {
                    pinnedDefaultLivetileDataUrl = "http://en-us.valmetec-rf.msn.com/cg/v5/en-us/news/todaymin.js";
                }

                bool isAgentDisable = false;
                // A missing key leaves the agent enabled.
                if (!settings.TryGetValue("AGENT-DISABED", out isAgentDisable))
                {
                    isAgentDisable = false;
                }

                if (!isAgentDisable)
                {                 
                    // exectue update code
                    HeroTileUpdateDataProvider heroTileUpdateDataProvider = new HeroTileUpdateDataProvider("Bing News", "NewsBack.png", pinnedDefaultLivetileDataUrl, false, Color.FromArgb(0xFF, 0xAC, 0x19, 0x3D));
                    heroTileUpdateDataProvider.CreatePrimaryTile();                    
                }
            }
            catch(Exception ex)            {
                // Exceptions are logged rather than rethrown, so the finally block and
                // NotifyComplete still run.
                Log("EXCEPTION-AGENT", string.Format("{0} - {1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                mutex.ReleaseMutex();
                Log("END-AGENT", "end agent");
            }
            
            // Tells the scheduler this run has finished.
            NotifyComplete();
        }
    }
}

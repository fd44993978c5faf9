/*
 * Runs as the scheduled background task. It marks background mode, pairs a TileUpdaterAgent with
 * the weather data provider, and refreshes every pinned tile before the lock screen image. Any
 * exception is logged instead of escaping.
 */
using ValmeTec.Phone.WeatherSharedServices;
using Microsoft.Phone.Scheduler;
using System;

namespace ValmeTec.Phone.WeatherBackgroundAgent
{
    class ScheduledAgent : ScheduledTaskAgent
    {
        protected override void OnInvoke(ScheduledTask task)
        {
            SharedUtils.IsRunningInBackgroundAgent = true;
            TileUpdaterAgent agent = new TileUpdaterAgent();
            agent.SetProvider(new WeatherTileDataProvider());
            try
            {
                SharedUtils.TryFreeMemory();
                BackgroundLogger.Log("Tile update start");
                agent.Update();
                // Skipped when Update throws, because both calls share one try.
                agent.GenerateLockScreenImage();
                BackgroundLogger.Log("Tile update stop");
            }
            catch (Exception ex)
            {
                BackgroundLogger.OnException("Tile Update", ex);
            }
            // Reached after success and after a caught failure, so the task is always reported
            // complete.
            base.NotifyComplete();
        }
    }
}

/*
 * Exposes one shared, lazily created instance through Log, whose start and stop methods pass the
 * download url to WriteEvent. The two methods differ only in the event id they pass, 1 for start
 * and 2 for stop.
 */
using System;

namespace ValmeTec.Sports.Services.Diagnostics
{
    class SportsEventSource
    {
        /// <summary>
        /// The constructor is private, so Log is the only way to reach an instance.
        /// </summary>
        private SportsEventSource()
        {
        }

        public class SportsEventId
        {
            public const int DownloadSportsDataStart = 1;
            public const int DownloadSportsDataStop = 2;
        }

        /// <summary>
        /// Lazy with its default mode builds the instance at most once, on the first read of Log,
        /// even when threads race.
        /// </summary>
        private static readonly Lazy<SportsEventSource> instance = new Lazy<SportsEventSource>(() => new SportsEventSource());

        public static SportsEventSource Log
        {
            get { return instance.Value; }
        }

        private static void WriteEvent(int eventId, params object[] args)
        {
        }

        public void DownloadSportsDataStart(string url)
        {
            WriteEvent(SportsEventId.DownloadSportsDataStart, url);
        }

        public void DownloadSportsDataStop(string url)
        {
            WriteEvent(SportsEventId.DownloadSportsDataStop, url);
        }
    }
}

/*
 * Background agent entry point: each scheduled run performs one full tile refresh and then reports
 * completion; a static constructor attaches an unhandled-exception handler that only breaks into
 * an attached debugger.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Phone.Scheduler;
using BackgroundServices;
using BackgroundServices.TileManagement;
using Valmetec.Phone.FinanceBackgroundAgent;
using ValmeTec.Phone.FinanceBackgroundAgent;

namespace Valmetec.Phone.FinanceBackgroundAgent
{
    public class ScheduledAgent : ValmeTecPhoneScheduledAgent
    {
        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        static ScheduledAgent()
        {
            // Subscribe to the managed exception handler
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += UnhandledException;
            });
        }

        static Action runOnUIThread;
        /// Code to execute on Unhandled Exceptions
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        protected override void OnInvoke(ScheduledTask task)
        {
            FinanceTileUpdateTaskHandler tileUpdateTaskHandler = new FinanceTileUpdateTaskHandler();
            tileUpdateTaskHandler.OnUpdate(new FinanceTileUpdateDataProvider());
            // The refresh blocks on its HTTP requests, so completion is reported only after all
            // tiles have been processed.
            NotifyComplete();
        }
    }
}

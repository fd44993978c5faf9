/*
 * Wraps the ETW provider behind a static flag so it is registered at most once between unregister
 * calls; each write registers it first if needed, so writing after UnregisterProvider registers it
 * again.
 */
using ValmeTec.Phone.EtwWrapper;

namespace Platform.Diagnostics
{
    /// <summary>
    /// ETW Log support.
    /// </summary>
    public static class EtwLogger
    {
        private static bool isRegistered = false;

        public static void RegisterProvider()
        {
            // The flag makes repeated calls do nothing until UnregisterProvider clears it.
            if (!isRegistered)
            {
                Etw.RegisterProvider();
                isRegistered = true;
            }
        }

        public static void UnregisterProvider()
        {
            if (isRegistered)
            {
                Etw.UnregisterProvider();
                isRegistered = false;
            }
        }

        public static void WriteStartEvent(string startEvent)
        {
            RegisterProvider();
            Etw.WriteStartEvent(startEvent);
        }

        public static void WriteStopEvent(string stopEvent)
        {
            RegisterProvider();
            Etw.WriteStopEvent(stopEvent);
        }

        public static void WriteSqmEvent(string sqmEvent)
        {
            RegisterProvider();
            Etw.WriteSqmEvent(sqmEvent);
        }

    }
}

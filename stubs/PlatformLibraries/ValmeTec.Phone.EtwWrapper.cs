// Stand-in for the native ValmeTec.Phone.EtwWrapper component: writes the app's start, stop and SQM
// events to Windows' event tracing, which is not here; the events go to the .NET trace listeners.
using System.Diagnostics;

namespace ValmeTec.Phone.EtwWrapper
{
    public static class Etw
    {
        public static void RegisterProvider()
        {
        }

        public static void UnregisterProvider()
        {
        }

        public static void WriteStartEvent(string startEvent) => Trace.WriteLine(startEvent, "ETW start");

        public static void WriteStopEvent(string stopEvent) => Trace.WriteLine(stopEvent, "ETW stop");

        public static void WriteSqmEvent(string sqmEvent) => Trace.WriteLine(sqmEvent, "ETW SQM");
    }
}

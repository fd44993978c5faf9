/*
 * Lays out a sequential, Unicode-marshaled struct in the shape of the Win32
 * DYNAMIC_TIME_ZONE_INFORMATION record. Biases are 32-bit ints, names are fixed inline UTF-16
 * buffers, and transitions are nested SystemTime values. Field order is the marshaled order.
 */
namespace ValmeTec.Sports.Services.Utilities
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DynamicTimeZoneInformation
    {
        [MarshalAs(UnmanagedType.I4)]
        public int Bias;

        /// <summary>
        /// ByValTStr with SizeConst 32 reserves 32 UTF-16 characters inline, one of them the
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string StandardName;

        public SystemTime StandardDate;

        [MarshalAs(UnmanagedType.I4)]
        public int StandardBias;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DaylightName;

        public SystemTime DaylightDate;

        [MarshalAs(UnmanagedType.I4)]
        public int DaylightBias;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string TimeZoneKeyName;

        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL.
        /// </summary>
        public bool DynamicDaylightTimeDisabled;
    }
}

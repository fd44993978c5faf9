/*
 * Mirrors the Win32 SYSTEMTIME layout as eight 16-bit fields, Year through Millisecond, embedded
 * in DynamicTimeZoneInformation. Structs default to sequential layout, so field order matters.
 */
namespace ValmeTec.Sports.Services.Utilities
{
    using System.Runtime.InteropServices;

    internal struct SystemTime
    {
        [MarshalAs(UnmanagedType.I2)]
        public ushort Year;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Month;

        /// <summary>
        /// Inside a time zone transition with Year 0, Win32 reads Day as week of month.
        /// </summary>
        [MarshalAs(UnmanagedType.I2)]
        public ushort DayOfWeek;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Day;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Hour;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Minute;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Second;

        [MarshalAs(UnmanagedType.I2)]
        public ushort Millisecond;
    }
}

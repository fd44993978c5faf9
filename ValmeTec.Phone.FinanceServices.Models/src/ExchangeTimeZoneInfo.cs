/*
 * Holds a time zone with its standard and daylight short labels, and picks the label for a given
 * moment.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ExchangeTimeZoneInfo
    {
        public TimeZoneInfo TimeZone { get; set; }

        public string TimeZoneShortStr { get; set; }

        public string TimeZoneDaylightSavingsShortStr { get; set; }

        public string GetTimeZoneStr(DateTime dateTime)
        {
            // TimeZone must be set before calling, or this throws a NullReferenceException.
            return TimeZone.IsDaylightSavingTime(dateTime) ? TimeZoneDaylightSavingsShortStr : TimeZoneShortStr;
        }
    }
}

/*
 * Describes one exchange: several code forms, its name and language, its daily open and close
 * times as TimeSpan, its country, and its time-zone labels.
 */
using System;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ExchangeInfo
    {
        public string RealtimeExchangeCode { get; set; }

        public string MICExchangeCode { get; set; }

        public string ExchangeName { get; set; }

        public string LanguageCode { get; set; }

        public TimeSpan ExchangeOpenTime { get; set; }

        public TimeSpan ExchangeCloseTime { get; set; }

        public ExchangeTimeZoneInfo ExchangeTimeZoneInfo { get; set; }

        public string CountryCode { get; set; }

        public string EquityExchangeCode { get; set; }
    }
}

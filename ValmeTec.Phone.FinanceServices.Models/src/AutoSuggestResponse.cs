using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ValmeTec.Phone.FinanceServices.Models;


namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Represents the status node in the AutoSuggest response.
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Result code for auto suggest response (usually "Success").
        /// </summary>
        public string Code;
    }

    /// <summary>
    /// Represents the response from the AutoSuggest server.
    /// </summary>
    public class AutoSuggestResponse
    {
        /// <summary>
        ///  Status of the AutoSuggestResponse.        
        /// </summary>
        public Status Status;

        /// <summary>
        /// Represents the data that is returned by the AutoSuggest server.
        /// </summary>
        public List<AutoSuggestData> data;
    }

    /// <summary>
    /// Represents the data returned from the AutoSuggest server.
    /// Contains the basic information about the search result of the autosuggest query.
    /// </summary>
    public class AutoSuggestData
    {
        /// <summary>
        /// Instrument ID
        /// </summary>
        public String SecId { get; set; }

        /// <summary>
        /// Country shortname
        /// </summary>
        public String OS001 { get; set; }

        /// <summary>
        /// Real-time exchange
        /// </summary>
        public String RT00S { get; set; }

        /// <summary>
        /// Equity exchange
        /// </summary>
        public String LS01Z { get; set; }

        /// <summary>
        /// Real-time ticker
        /// </summary>
        public String RT00E { get; set; }

        /// <summary>
        /// Real-time exchange country
        /// </summary>
        public String RT0EC { get; set; }

        /// <summary>
        /// Instrument type
        /// </summary>
        public String OS010 { get; set; }

        /// <summary>
        /// Package ID
        /// </summary>
        public String OS01W { get; set; }

        /// <summary>
        /// Long name of company/index/mutual fund
        /// </summary>
        public String OS0LN { get; set; }

        /// <summary>
        /// Short name of company/index/mutual fund
        /// </summary>
        public String RT0SN { get; set; }

        /// <summary>
        /// Country ISO code
        /// </summary>
        public string OS01V { get; set; }

        /// <summary>
        /// Real-time Ticker
        /// </summary>
        public string RT00T { get; set; }

        /// <summary>
        /// if auto compete return the token in native language
        /// </summary>
        public string AC036 { get; set; }

        ///AC040-{0, + Comparable to it's counter part  }
        ///Type       Sender s1	Sender s2
        ///MFunds             Funds     31 (83)
        ///stocks              10 (78) 10c1 (265)  10c2 (78)
        ///Index               10T (WS_INDEX) 10T (GX_INDEX)
        /// Code used in order 
        public string AC040 { get; set; }


    }
}

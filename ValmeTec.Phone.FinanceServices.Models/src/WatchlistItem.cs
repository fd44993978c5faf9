/*
 * One watch list row implementing IIdentifierModel, with every field, prices and changes included,
 * held as a string.
 */
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
	public class WatchlistItem : IIdentifierModel
    {
        public string Identifier { get; set; }

        public string Symbol { get; set; }

        public string CompName { get; set; }

        /// <summary>
        /// Stored as text, so nothing here parses or validates these numbers.
        /// </summary>
        public string LastPrice { get; set; }

        public string Change { get; set; }

        public string ChangePerc { get; set; }

        public string fullInstrument { get; set; }

        public string ExchangeName { get; set; }

        public string LocalCmpName { get; set; }

        public string CmpNameForNews { get; set; }
    }
}

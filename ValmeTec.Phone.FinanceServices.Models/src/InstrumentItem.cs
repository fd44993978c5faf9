using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class InstrumentItem
    {
        /// <summary>
        /// Parses "RTExchange.SecurityType.RTSymbol[.EquityExchange[.EquitySymbol]]". With fewer
        /// than three tokens only InputInstrument is set and SecurityType stays null, which the
        /// list constructors use to reject the input.
        /// </summary>
        public InstrumentItem(string instrumentString)
        {
            InputInstrument = instrumentString;
            if (string.IsNullOrEmpty(instrumentString))
            {
                return;
            }
            string[] tokens = instrumentString.Split('.');
            if (tokens != null && tokens.Length >= 3)
            {
                // Add real time instrument
                RTExchangeId = tokens[0];
                SecurityType = tokens[1];
                RTSymbol = tokens[2];
                // Default real time instrument
                EquitySymbol = RTSymbol;
                RTInstrument = RTExchangeId + "." + SecurityType + "." + RTSymbol;

                if(tokens.Length >= 4)
                {
                    EquityExchangeId = tokens[3];
                    if (tokens.Length >= 5)
                    {
                        // Rejoins every token from the fifth on, so a symbol with dots survives:
                        // "MCO.FUT.A.NYQ.US$$LY6.CE" gives EquitySymbol "US$$LY6.CE".
                        EquitySymbol = string.Join(".", tokens, 4, tokens.Length - 4);;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the strings from the parts; the equity symbol is added only when an exchange is
        /// set and the symbol differs from RTSymbol, so "NCM.EQT.AAPL.NCM.AAPL" becomes
        /// "NCM.EQT.AAPL.NCM".
        /// </summary>
        public void RefreshInputInstrument()
        {
            RTInstrument = RTExchangeId + "." + SecurityType + "." + RTSymbol;

            InputInstrument = RTInstrument;
            if (!string.IsNullOrEmpty(EquityExchangeId))
            {
                InputInstrument += "." + EquityExchangeId;
                if (!string.IsNullOrEmpty(EquitySymbol) && !EquitySymbol.Equals(RTSymbol))
                {
                    InputInstrument += "." + EquitySymbol;
                }
            }
        }

        // Real Time Exchange ID like NYQ, NCM, NGM, NAS, etc
        public string RTExchangeId { get; set; }

        // Equity Exchange ID like NYQ, NCM, NGM, NAS, etc
        public string EquityExchangeId { get; set; }

        // Security Type like EQT, MUF, IND, FUT, MCO, MCC
        public string SecurityType { get; set; }

        // Symbol like MSFT, AAPL, GOOG, DJI, IXIC, FUT, US$$LY6.CE, GBP$$USD, etc
        public string RTSymbol { get; set; }

        /// <summary>
        /// Defaults to RTSymbol when the input has no fifth token.
        /// </summary>
        public string EquitySymbol { get; set; }

        // Concatenated real time instrument like NYQ.EQT.MSFT, NCM.EQT.AAPL, IND.IND.DJI, IND.IND.IXIC, MCO.FUT.US$$CE, MCC.FUT.GBP$$USD, MUF.MUF.150173
        public string RTInstrument { get; set; }

        // Input instrument with real time and if there is a roll over then one more equity exchange specified, Example: NCM.EQT.AAPL.NCM.AAPL
        public string InputInstrument { get; set; }

        // Morning star symbol like 0131CA.9S, FB.1.1 
        public string MFSymbol { get; set; }
    }

    /// <summary>
    /// A Dynamic list that contains a collection of instruments
    /// </summary>
    public class InstrumentItemList : IEnumerable<InstrumentItem>
    {
        public InstrumentItemList()
        {
            this.count = 0;
        }

        /// <summary>
        /// Duplicates are dropped through a HashSet, so order follows set enumeration, not the
        /// input. Entries that fail to parse are skipped; a null list throws.
        /// </summary>
        public InstrumentItemList(List<string> inputInstruments)
        {
            var inputInstrumentSet = new HashSet<string>(inputInstruments);
            
            foreach (var inputInstrument in inputInstrumentSet)
            {
                var item = new InstrumentItem(inputInstrument);
                if (item.SecurityType != null)
                {
                    this.Add(item);
                }
            }
        }

        /// <summary>
        /// Comma-separated input; empty entries and duplicates are dropped, and a null or empty
        /// string gives an empty list.
        /// </summary>
        public InstrumentItemList(string inputInstruments)
        {
            if (string.IsNullOrEmpty(inputInstruments))
            {
                return;
            }
            var instrumentArray = inputInstruments.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var uniqueInputInstruments = new HashSet<string>(instrumentArray);
             
            foreach (var instrument in uniqueInputInstruments)
            {
                var item = new InstrumentItem(instrument);
                if (item.SecurityType != null)
                {
                    this.Add(item);
                }
            }
        }

        private List<InstrumentItem> items = new List<InstrumentItem>();
        /// <summary>
        /// count, not items.Count, is the logical length. RemoveAt only shifts entries and lowers
        /// count, so items may hold stale entries beyond it.
        /// </summary>
        private int count = 0;

        private bool isReadOnly = false;

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Indexes the backing list directly with no check against count, so a stale slot can be
        /// read.
        /// </summary>
        public InstrumentItem this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = value;
            }
        }

        /// <summary>
        /// Adds an object to the end of the ArrayList.
        /// </summary>
        public int Add(InstrumentItem value)
        {
            if (count < items.Count)
            {
                items[count] = value;
            }
            else
            {
                items.Add(value);
            }
            count++;

            return (count - 1);
        }

        /// <summary>
        /// Removes all elements from the ArrayList.
        /// </summary>
        public void Clear()
        {
            // Empties the backing list and resets count.
            items.Clear();
            count = 0;
        }

        public bool Contains(object value)
        {
            bool found = false;

            for (int i = 0; i < count; i++)
            {
                // Reference comparison; two distinct items holding the same text do not match.
                if (items[i] == value as InstrumentItem)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Searches for the specified Object and returns the zero-based index of the first occurrence within the entire ArrayList.
        /// </summary>
        public int IndexOf(InstrumentItem value)
        {
            int foundIndex = -1;

            for (int i = 0; i < count; i++)
            {
                if (items[i] == value)
                {
                    foundIndex = i;
                    break;
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// Searches for real time instrument within the entire ArrayList.
        /// </summary>
        public int IndexOf(string realTimeInstrument)
        {
            int foundIndex = -1;

            for (int i = 0; i < count; i++)
            {
                if (items[i].RTInstrument == realTimeInstrument)
                {
                    foundIndex = i;
                    break;
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// Inserts an element into the ArrayList at the specified index.
        /// </summary>
        public void Insert(int index, object value)
        {
            // Reuses a stale slot past count when one exists, otherwise grows the backing list;
            // with index outside 0..count the call does nothing.
            if ((index <= count) && (index >= 0))
            {
                if (count == items.Count)
                {
                    items.Add(null);
                }
                count++;
                for (int i = (count - 1); i > index; i--)
                {
                    items[i] = items[i - 1];
                }
                items[index] = value as InstrumentItem;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the ArrayList.
        /// </summary>
        public void Remove(InstrumentItem value)
        {
            // A missing value gives -1, which RemoveAt ignores.
            this.RemoveAt(this.IndexOf(value));
        }

        /// <summary>
        /// Removes the element at the specified index of the ArrayList.
        /// </summary>
        public void RemoveAt(int index)
        {
            if ((index >= 0) && (index < count))
            {
                for (int i = index; i < (count - 1); i++)
                {
                    items[i] = items[i + 1];
                }
                count--;
            }
        }

        /// <summary>
        /// Returns comma seprated string of real time instruments
        /// </summary>
        public string GetAllRealTimeInstruments()
        {
            var allInstruments = string.Empty;
            var firstItem = true;
            // Only the first count items are joined, e.g. "NYQ.EQT.MSFT,NCM.EQT.AAPL"; an empty
            // list gives an empty string.
            for (int i = 0; i < count; i++)
            {
                if (!firstItem)
                {
                    allInstruments += ",";
                }
                allInstruments += items[i].RTInstrument;

                firstItem = false;
            }
            return allInstruments;
        }

        /// <summary>
        /// Enumerates the first count items of the backing list.
        /// </summary>
        public IEnumerator<InstrumentItem> GetEnumerator()
        {
            return items.Take(count).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.Take(count).GetEnumerator();
        }

        public override string ToString()
        {
            string response = string.Empty;
            if (this.count > 0)
            {
                // Joins the first count backing items.
                response = string.Join(",", this.items.Take(this.count).Select(item => { return item.InputInstrument; }));
            }

            return response;
        }
    }
}

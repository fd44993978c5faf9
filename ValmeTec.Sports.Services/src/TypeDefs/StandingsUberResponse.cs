/*
 * NFL standings grouped into eight division lists of object entries, four with the Afc prefix and
 * four with Nfc.
 */
using System.Collections.Generic;

namespace ValmeTec.Sports.Services.TypeDefs
{
    # region NFL Standings

    public sealed class StandingsUberResponse
    {
        /// <summary>
        /// Unlike the NBA, MLB and NHL containers, every list here starts null, so readers must
        /// check each division before enumerating it.
        /// </summary>
        public StandingsUberResponse()
        {
            AfcEast = null;
            AfcWest = null;
            AfcNorth = null;
            AfcSouth = null;
            NfcEast = null;
            NfcWest = null;
            NfcNorth = null;
            NfcSouth = null;
        }

        public IList<object> AfcEast { get; set; }
        public IList<object> AfcWest { get; set; }
        public IList<object> AfcNorth { get; set; }
        public IList<object> AfcSouth { get; set; }
        public IList<object> NfcEast { get; set; }
        public IList<object> NfcWest { get; set; }
        public IList<object> NfcNorth { get; set; }
        public IList<object> NfcSouth { get; set; }
    }

    # endregion
}

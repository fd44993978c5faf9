/*
 * Data-contract model listing an index's constituent instruments with a count, plus an
 * unattributed class pairing one constituent instrument with a nullable market cap.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class IndexConstituents
    {
        [DataMember(EmitDefaultValue = false)]
        public string IndexInstrument;
        [DataMember(EmitDefaultValue = false)]
        public List<string> IndexConstituentsList;
        [DataMember(EmitDefaultValue = false)]
        public int? IndexConstituentsCount;

        /// <summary>
        /// The count is passed separately and stored as given, so it need not match the list's
        /// length; the list itself is stored by reference, not copied.
        /// </summary>
        public IndexConstituents(string indexInstrument, List<string> indexConstituents, int count)
        {
            IndexConstituentsList = indexConstituents;
            IndexInstrument = indexInstrument;
            IndexConstituentsCount = count;
        }
    }

    public class IndexConstituentMarketCap
    {
        public string IndexConstituentInstrument;
        public double? marketCap;
    }
}

/*
 * Describes an index symbol by its symbol, full instrument and localized short name, serialized as
 * a data contract. Equality, hashing and ToString all depend only on fullInstrument. Two instances
 * with the same fullInstrument but different symbols or names therefore count as the same key in
 * sets and dictionaries.
 */
using System;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.TileServices
{
    [DataContract]
    public class IndicesSymbolInfo : IEquatable<IndicesSymbolInfo>
    {
        public IndicesSymbolInfo(string symbol, string fullInstrument, string locName)
        {
            this.symbol = symbol;
            this.fullInstrument = fullInstrument;
            LocalizedShortName = locName;
        }

        [DataMember]
        public string symbol { get; set; }
        [DataMember]
        public string fullInstrument { get; set; }

        [DataMember]
        public string LocalizedShortName { get; set; }
        
        public bool Equals(IndicesSymbolInfo other)
        {
            if (fullInstrument.Equals(other.fullInstrument))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            // For null, this defers to object.Equals, which returns false for a null argument.
            if (obj == null)
            {
                return base.Equals(obj);
            }
            return Equals(obj as IndicesSymbolInfo);
        }

        public override int GetHashCode()
        {
            return fullInstrument.GetHashCode();
        }

        public override string ToString()
        {
            return fullInstrument;
        }
    }
}

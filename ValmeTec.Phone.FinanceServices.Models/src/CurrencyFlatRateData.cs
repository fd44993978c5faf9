/*
 * Holds one currency rate record as a data contract whose members serialize under their short
 * property names, and null members are left out of the output. The == operator compares the
 * serialized members by value, while Equals and GetHashCode keep object's reference identity. copy
 * builds a new instance carrying the same serialized values.
 */
using System;
using ValmeTec.Phone.Common.ViewModels;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class CurrencyFlatRateData: IIdentifierModel
    {
        #region Properties

        /// <summary>
        /// Has no DataMember attribute, so under the DataContract the serializer neither writes nor
        /// reads it, and it lives only in memory.
        /// </summary>
        public string Identifier { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Dn { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string An { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Sec { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Eeq { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Ert { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string T { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Rt { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Ch { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Pc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Ct { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Sym { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Curr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Err { get; set; }
        #endregion

        #region overrides

        /// <summary>
        /// Two nulls or the same reference are equal, and exactly one null is unequal; otherwise
        /// every serialized member must match, with two null doubles counting as equal. Identifier
        /// plays no part, so records that differ only there compare equal.
        /// </summary>
        public static bool operator ==(CurrencyFlatRateData a, CurrencyFlatRateData b)
        {
            // Return true if the fields match:
            if (object.ReferenceEquals(a, b))
                return true;   // handles case of both a and b null
			if (((object)a == null) || ((object)b == null))
				return false;
            return (a.Dn == b.Dn) && (a.An == b.An) && (a.Sec == b.Sec) && (a.Sec == b.Sec) && (a.Eeq == b.Eeq) && (a.Ert == b.Ert)
                && (a.T == b.T) && (a.Rt == b.Rt) && (a.Ch == b.Ch) && (a.Pc == b.Pc) && (a.Ct == b.Ct) && (a.Sym == b.Sym)
                && (a.Curr == b.Curr) && (a.Err == b.Err);
        }

        public static bool operator !=(CurrencyFlatRateData a, CurrencyFlatRateData b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Keeps reference equality, so a pair that == accepts still counts as two different
        /// objects for Equals, Contains or dictionary keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
        #region IIdentifableModel copy
        /// <summary>
        /// Every member is a string or a nullable double, so the copy shares no mutable state with
        /// the source; Identifier is not assigned and stays null in the copy.
        /// </summary>
        public CurrencyFlatRateData copy()
        {
            return new CurrencyFlatRateData
            {
                Dn = this.Dn,
                An = this.An,
                Sec = this.Sec,
                Eeq = this.Eeq,
                Ert = this.Ert,
                T = this.T,
                Rt = this.Rt,
                Ch = this.Ch,
                Pc = this.Pc,
                Ct = this.Ct,
                Sym = this.Sym,
                Curr = this.Curr,
                Err = this.Err
            };
        }
        #endregion
    }
}

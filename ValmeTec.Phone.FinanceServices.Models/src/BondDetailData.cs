using System.Runtime.Serialization;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Represents Bond data.
    /// </summary>
    [DataContract]
    public class BondDetailData : IIdentifierModel
    {
        /// <summary>
        /// Security identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Price of the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? P { get; set; }

        /// <summary>
        /// Yield of the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Y { get; set; }

        /// <summary>
        /// Bond name.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Dn { get; set; }

        /// <summary>
        /// Bond name in english.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string EnDn { get; set; }

        /// <summary>
        /// Yield change as percent for the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? YPct { get; set; }

        /// <summary>
        /// Yield at previous day close for the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Yes { get; set; }

        /// <summary>
        /// Yield at previous week for the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Lw { get; set; }

        /// <summary>
        /// Yield at previous month for the bond.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Lm { get; set; }
        /// <summary>
        /// Yield at previous year for the bond
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? Ly { get; set; }
      

        /// <summary>
        /// Custom hash code.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>. 
        ///   </returns>
        public override int GetHashCode()
        {
            // Keeps Object's reference-based hash code, so equal-looking bonds hash differently.
            return base.GetHashCode();
        }

        /// <summary>
        /// Brief Copy for the object
        /// </summary>
        /// <returns>new copy of the object</returns>
        public BondDetailData copy()
        {
            // Identifier is not copied, so the copy starts with a null Identifier.
            return new BondDetailData()
            {
                P = this.P,
                Y = this.Y,
                Yes = this.Yes,
                YPct = this.YPct,
                Dn = this.Dn,
                EnDn = this.EnDn,
                Lw = this.Lw,
                Lm = this.Lm,
                Ly = this.Ly
            };
        }

    }
}

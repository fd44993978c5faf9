/*
 * Fund tile for data-contract serialization: members are emitted only when not default, and Fn is
 * derived from MultiLangNames and LanguageCode rather than stored.
 */
using ValmeTec.Phone.Common.ViewModels;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class MFFundTileData : IIdentifierModel
    {
        /// <summary>
        /// Without DataMember this is not serialized.
        /// </summary>
        public string Identifier { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Tkr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Scid { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Fn
        {
            get
            {
                // Null when no names exist; otherwise MultiLangNames picks the match for
                // LanguageCode.
                return MultiLangNames == null ? null : MultiLangNames.GetLanguageMatch(LanguageCode);
            }
            set
            {
                // Assignments, including from deserialization, are ignored, so Fn always reflects
                // the stored names.
                return;
            }
        }

        /// <summary>
        /// Non-nullable, so a Nav of 0 is omitted.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double Nav { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public double? Odr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public double? ChOdr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public double? Ytr { get; set; }

        /// <summary>
        /// Set this before reading Fn to choose the language.
        /// </summary>
        [IgnoreDataMember]
        public string LanguageCode { get; set; }
        // LanguageValueCollection of Long name assosiated with the security
        [DataMember(Name = "Mnm", EmitDefaultValue = false)]
        public LanguageValueCollection MultiLangNames { get; set; }
    }
}

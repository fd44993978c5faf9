using System;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Represents company information.
    /// </summary>
    [DataContract]
    public class CompanyInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompanyInformation"/> class.
        /// </summary>
        public CompanyInformation()
        {
        }

        /// <summary>
        /// Sector to which the company belongs.
        /// </summary>
        [DataMember(Name = "Sec", EmitDefaultValue = false)]
        public string Sector { get; set; }

        /// <summary>
        /// Industry header.
        /// Displays the name of the industry.
        /// E.g. "Pharma".
        /// </summary>
        [DataMember(Name = "Ind", EmitDefaultValue = false)]
        public string Industry { get; set; }

        /// <summary>
        /// Security type.
        /// "ST".
        /// </summary>
        [DataMember(Name = "Typ", EmitDefaultValue = false)]
        public string Type { get; set; }

        /// <summary>
        /// Style of the share.
        /// "Large blend".
        /// </summary>
        [DataMember(Name = "Stl", EmitDefaultValue = false)]
        public string Style { get; set; }

        /// <summary>
        /// Description.
        /// Longer description of the market/industry this company is participating in.
        /// E.g. "Pharma is a big company.".
        /// </summary>
        [DataMember(Name = "Des", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Description in different languages
        /// </summary>
        [DataMember(Name = "descLang", EmitDefaultValue = false)]
        public LanguageValueCollection DescriptionInLanguages { get; set; }

        /// <summary>
        /// Current language
        /// </summary>
        [IgnoreDataMember]
        public string LanguageCode { get; set; }

        /// <summary>
        /// Website link.
        /// URL to the website.
        /// </summary>
        [DataMember(Name = "Ws", EmitDefaultValue = false)]
        public string Website { get; set; }
    }
}

using System.Collections.Generic;
using System.Runtime.Serialization;


namespace ValmeTec.Phone.FinanceServices.Models.ConfigurationModels
{
    /// <summary>
    /// Represents globalization data which defines the minimum supported bar size, country region relationship, region definitions
    /// </summary>
    [DataContract]
    public class GlobalizationData
    {
        /// <summary>
        /// min supported barsize
        /// </summary>
        [DataMember(Name = "minBar", EmitDefaultValue = false)]
        public string MinBar { get; set; }

        /// <summary>
        /// regionClassification
        /// </summary>
        [DataMember(Name = "regionClassification", EmitDefaultValue = false)]
        public Dictionary<string, List<string>> RC { get; set; }

        /// <summary>
        /// regionDefinitions
        /// </summary>
        [DataMember(Name = "regionDefinitions", EmitDefaultValue = false)]
        public Dictionary<string, Dictionary<string, List<string>>> RD { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public GlobalizationData()
        {
          
        }
    }
}

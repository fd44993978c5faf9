/*
 * Data-contract model grouping commodity entries under a category, serialized with the short names
 * Cat and Cdta and omitted when null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class GrpdCommodityData
    {
        [DataMember(Name = "Cat", EmitDefaultValue = false)]
        public string Category { get; set; }

        [DataMember(Name = "Cdta", EmitDefaultValue = false)]
        public List<CommodityData> CommodityData { get; set; }

        /// <summary>
        /// Builds a copy with a new list filled by each CommodityData item's own copy method; a
        /// null list stays null instead of becoming empty.
        /// </summary>
        public GrpdCommodityData copy()
        {
            GrpdCommodityData copyObject = new GrpdCommodityData();
            copyObject.Category = this.Category;

            if (this.CommodityData != null)
            {
                copyObject.CommodityData = new List<CommodityData>();

                foreach (CommodityData item in this.CommodityData)
                {
                    copyObject.CommodityData.Add(item.copy());
                }
            }
            else
                copyObject.CommodityData = null;

            return copyObject;
        }
    }
}

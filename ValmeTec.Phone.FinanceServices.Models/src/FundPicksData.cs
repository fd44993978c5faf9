/*
 * Data-contract model for a category of fund picks, with copy methods that build independent
 * duplicates: FundPicksData.copy creates a new list and fills it with the results of
 * FundPick.copy, so changing the copy's list or its picks leaves the source untouched.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class FundPicksData
    {
        [DataMember]
        public string Cat { get; set; }

        [DataMember]
        public List<FundPick> Fl { get; set; }

        public FundPicksData copy()
        {
            FundPicksData newData = new FundPicksData();
            newData.Cat = Cat;

            // A null source list stays null in the copy rather than becoming an empty list.
            if (this.Fl == null)
                newData.Fl = null;
            else
            {
                newData.Fl = new List<FundPick>();
                foreach (var item in Fl)
                {
                    newData.Fl.Add(item.copy());
                }
            }
            return newData;
        }

        [DataContract]
        public class FundPick
        {
            [DataMember]
            public string Nm { get; set; }
            [DataMember]
            public string Desc { get; set; }
            [DataMember]
            public string SId { get; set; }
            [DataMember]
            public bool Ispr { get; set; }
            [DataMember]
            public bool IsS { get; set; }

            /// <summary>
            /// Copies field by field; all five members are strings or bools, so the new pick shares
            /// no mutable state with this one.
            /// </summary>
            public FundPick copy()
            {
                FundPick newPick = new FundPick();
                newPick.Nm = Nm;
                newPick.Desc = Desc;
                newPick.SId = SId;
                newPick.Ispr = Ispr;
                newPick.IsS = IsS;

                return newPick;
            }
        }
    }
}

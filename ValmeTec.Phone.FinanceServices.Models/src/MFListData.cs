/*
 * Data-contract models for fund listings: TodayFundPicks extends FundPick with a category and a
 * list of nested Funds entries, and MFListData extends Funds with ticker, id, category and two
 * numeric fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class TodayFundPicks : FundPicksData.FundPick
    {
        [DataMember]
        public string Cat { get; set; }

        [DataMember]
        public List<Funds> Fnds { get; set; }
        [DataContract]
        public class Funds
        {
            [DataMember]
            public string Fn { get; set; }

            /// <summary>
            /// Msrt and Ret are non-nullable doubles without EmitDefaultValue = false, so an unset
            /// value serializes as 0.
            /// </summary>
            [DataMember]
            public double Msrt { get; set; }

            [DataMember]
            public double Ret { get; set; }
        }
    }

    [DataContract]
    public class MFListData : TodayFundPicks.Funds
    {
        [DataMember]
        public string Tkr { get; set; }

        [DataMember]
        public string Scid { get; set; }

        /// <summary>
        /// This Cat belongs to MFListData alone; MFListData derives from Funds, not from
        /// TodayFundPicks, so it does not share TodayFundPicks.Cat.
        /// </summary>
        [DataMember]
        public string Cat { get; set; }

        [DataMember]
        public double Expr { get; set; }

        [DataMember]
        public double Tast { get; set; }

        /// <summary>
        /// Copies the five own fields and the three inherited from Funds; since all are strings or
        /// doubles, the result shares no mutable state with the source.
        /// </summary>
        public MFListData copy()
        {
            MFListData newFundBannerData = new MFListData();
            newFundBannerData.Tkr = this.Tkr;
            newFundBannerData.Scid = this.Scid;
            newFundBannerData.Cat = this.Cat;
            newFundBannerData.Expr = this.Expr;
            newFundBannerData.Tast = this.Tast;
            newFundBannerData.Fn = this.Fn;
            newFundBannerData.Msrt = this.Msrt;
            newFundBannerData.Ret = this.Ret;
            return newFundBannerData;
        }
    }
}

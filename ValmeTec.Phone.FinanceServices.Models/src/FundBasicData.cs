/*
 * Describes a fund's detailed figures as a data contract layered on MFFundTileData, using short
 * member names and leaving null or zero members out when serialized. Rank members use the nested
 * RankData pair, and GetValidRankData turns non-positive input into null, so that rank is not
 * written. Holding lists use HoldingData, which CompareHoldingData can order. The description
 * written as Sn is computed from MultiLangDescriptions for LanguageCode and ignores incoming
 * values. The == operator compares field by field, including members inherited from the base type,
 * while Equals and GetHashCode keep reference identity.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class FundBasicData : MFFundTileData
    {
        /// <summary>
        /// A pair of integers R and T; because EmitDefaultValue is false for ints as well, a value
        /// of 0 in either is not written.
        /// </summary>
        [DataContract]
        public class RankData
        {
            public RankData() { }

            [DataMember(EmitDefaultValue = false)]
            public int R { get; set; }
            [DataMember(EmitDefaultValue = false)]
            public int T { get; set; }
        
            /// <summary>
            /// Returns a filled instance only when both arguments are positive: (3, 120) gives R 3
            /// and T 120, while (0, 120) or (3, -1) gives null, which the rank members below then
            /// leave out of the serialized output.
            /// </summary>
            public static RankData GetValidRankData(int r, int t)
            {
                RankData data = null;
                if(r > 0 && t > 0)
                {
                    data = new RankData();
                    data.R = r;
                    data.T = t;
                }
                return data;
            }

            #region overrides

            /// <summary>
            /// Compares R and T by value after the usual null checks; FundBasicData's == uses it,
            /// so its rank members are matched by content rather than by reference.
            /// </summary>
            public static bool operator ==(RankData a, RankData b)
            {
                // Return true if the fields match:
                if (object.ReferenceEquals(a, b))
                    return true;   // handles case of both a and b null
				if (((object)a == null) || ((object)b == null))
					return false;
                return (a.R == b.R) && (a.T == b.T);
            }

            public static bool operator !=(RankData a, RankData b)
            {
                return !(a == b);
            }

            /// <summary>
            /// Keeps reference equality, so Equals and ==, and likewise hashing, can disagree for
            /// two RankData objects with the same numbers.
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
        }

        /// <summary>
        /// A holder name with an optional percentage, both omitted from output when null.
        /// </summary>
        [DataContract]
        public class HoldingData
        {
            [DataMember(EmitDefaultValue = false)]
            public string Hldr { get; set; }
            [DataMember(EmitDefaultValue = false)]
            public double? Perc { get; set; }

            /// <summary>
            /// A comparison in the form that Array.Sort or List.Sort accepts, giving descending
            /// Perc order, with null entries after all others and, among the rest, null Perc after
            /// any value.
            /// </summary>
            public static int CompareHoldingData(HoldingData x, HoldingData y)
            {
                // A null x sorts after a non-null y (returns 1), and two nulls are equal.
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }
                    return 1;
                }
                else
                {
                    // A non-null x sorts before a null y.
                    if (y == null)
                        return -1;
                    else
                    {
                        // When either Perc is null, the difference of the null flags decides: x
                        // null and y 5 gives 1 - 0 = 1 (x after y), x 5 and y null gives 0 - 1 =
                        // -1, and both null gives 0.
                        if (x.Perc == null || y.Perc == null)
                            return (x.Perc == null ? 1 : 0) - (y.Perc == null ? 1 : 0);
                        // Larger percentages come first: x 10 and y 5 returns -1, and x 5 and y 10
                        // returns 1.
                        if (x.Perc < y.Perc)
                            return 1;
                        else if (x.Perc == y.Perc)
                            return 0;
                        else
                            return -1;
                    }
                }
            }
        }

        #region Properties

        [DataMember(EmitDefaultValue = false)]
        public double? Ch { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Chp { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Catc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Nast { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Yld { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Minv { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Ld { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Cat { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Dt { get; set; }
        /// <summary>
        /// Fs, Bh and Is are plain ints, so a value of 0 is not written and an absent member reads
        /// back as 0, which makes the two cases indistinguishable.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Fs { get; set;}
        [DataMember(EmitDefaultValue = false)]
        public int Bh { get; set; }
        /// <summary>
        /// Like the other RankData members, null here means no valid rank, and the member is then
        /// absent from the output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public RankData Ytc
        {
            get; set;
        }
        [DataMember(EmitDefaultValue = false)]
        public double? Yr
        {
            get; set;
        }
        [DataMember(EmitDefaultValue = false)]
        public RankData Yc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Omr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public RankData Omc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Tyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public RankData Tyc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Fyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public RankData Fyc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Nyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public RankData Nyc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Rfyc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Erj { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Erc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Rj { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Rc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Nc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Ec { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Dj { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Dc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Cc { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Ff { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int Is { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? T { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Fm { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Mp { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Mpr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Mpp { get; set; }
        /// <summary>
        /// Written as Sn but computed: the getter asks MultiLangDescriptions for the entry matching
        /// LanguageCode, and returns null when there is no collection.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "Sn")]
        public string FundDescription
        {
            get
            {
                if (this.MultiLangDescriptions == null)
                {
                    return null;
                }
                return this.MultiLangDescriptions.GetLanguageMatch(LanguageCode);
            }

            // Discards the value, so an Sn arriving during deserialization is dropped, and only
            // MDsc restores the description.
            set
            {
                return;
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string Fw { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Rtyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Tyk { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Tyg { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Rfyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Fyk { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Fyg { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Rnyr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Nyk { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Nyg { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Or { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Ok { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Og { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public List<MFHolding.MFHoldingDataPoint> Hlds { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public MFAssetAllocation Ahld { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string St { get; set; }
        /// <summary>
        /// Ehld and Bhld are plain arrays of HoldingData, so their order is whatever was assigned
        /// unless a caller sorts them, for example with CompareHoldingData.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public HoldingData[] Ehld { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public HoldingData[] Bhld { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Terr { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public double? Cter { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string In { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Incd { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Pdt { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? Ft { get; set; }
        /// <summary>
        /// Source of FundDescription; it serializes under the name MDsc, so both the full
        /// collection and the resolved Sn text travel together.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Name = "MDsc")]
        public LanguageValueCollection MultiLangDescriptions { get; set; }

        #endregion
        #region overrides

        /// <summary>
        /// After the null checks, compares the listed members one by one. Doubles use ==, so a NaN
        /// never matches, even against itself. RankData members go through RankData's value
        /// operator. Fn, Nav, Scid and Ytr are not declared in this class and are resolved from the
        /// base type. Holding collections, MultiLangDescriptions and members such as St, Terr,
        /// Cter, Pdt or Ft are not in the list, so instances that differ only there compare equal.
        /// </summary>
        public static bool operator ==(FundBasicData a, FundBasicData b)
        {
            // Return true if the fields match:
            if (object.ReferenceEquals(a, b))
                return true;   // handles case of both a and b null
			if (((object)a == null) || ((object)b == null))
				return false;
            return  (a.Bh == b.Bh) && (a.Cat == b.Cat)  &&  (a.Cc == b.Cc) 
                && (a.Rfyr == b.Rfyr) && (a.Ch == b.Ch)  &&  (a.Chp == b.Chp)  
                && (a.Dc == b.Dc)  &&  (a.Dj == b.Dj)  &&  (a.Dt == b.Dt) 
                && (a.Ec == b.Ec) && (a.Erc == b.Erc) && (a.Erj == b.Erj) 
                && (a.Ff == b.Ff)  &&  (a.Fm == b.Fm)  &&  (a.Fn == b.Fn) 
                && (a.Fs == b.Fs) && (a.Fw == b.Fw) && (a.Fyc == b.Fyc) 
                && (a.Fyg == b.Fyg)  &&  (a.Fyk == b.Fyk) && (a.Fyr == b.Fyr) 
                && (a.Is == b.Is) && (a.Ld == b.Ld) && (a.Minv == b.Minv) 
                && (a.Mp == b.Mp) && (a.Mpp == b.Mpp) && (a.Mpr == b.Mpr) 
                && (a.Nast == b.Nast) && (a.Nav == b.Nav) && (a.Nc == b.Nc) 
                && (a.Nyc == b.Nyc) && (a.Nyg == b.Nyg) && (a.Nyk == b.Nyk) 
                && (a.Nyr == b.Nyr) && (a.Og == b.Og) && (a.Ok == b.Ok) 
                && (a.Omc == b.Omc) && (a.Omr == b.Omr) && (a.Or == b.Or) 
                && (a.Rc == b.Rc) && (a.Rfyc == b.Rfyc) && (a.Rnyr == b.Rnyr) 
                && (a.Rj == b.Rj) && (a.Rtyr == b.Rtyr) && (a.T == b.T) 
                && (a.Scid == b.Scid) && (a.Tyc == b.Tyc) && (a.Tyg == b.Tyg) 
                && (a.Tyk == b.Tyk) && (a.Tyr == b.Tyr) && (a.Yc == b.Yc) 
                && (a.Yld == b.Yld) && (a.Yr == b.Yr) && (a.Ytc == b.Ytc) && (a.Ytr == b.Ytr);
        }

        public static bool operator !=(FundBasicData a, FundBasicData b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Keeps reference equality, so collections and dictionaries treat two field-equal funds as
        /// distinct even when == returns true.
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
    }
}

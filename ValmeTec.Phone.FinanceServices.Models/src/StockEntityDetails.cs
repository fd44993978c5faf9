/*
 * Gathers a stock's detail data into one data contract: key statistics, company information,
 * analyst ratings and the per-period detail arrays from RevenueAndProfits, CashReserves and
 * FundOwnershipTrend. Identifier has no DataMember, so it is not serialized; members without a
 * Name are keyed by their property names, and every serialized member is omitted when null.
 */
using System.Runtime.Serialization;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    [DataContract]
    public class StockEntityDetails : IIdentifierModel
    {
        public string Identifier { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Tkr { get; set; }

        [DataMember(Name="EqTkr", EmitDefaultValue = false)]
        public string EquityTicker { get; set; }

        /// <summary>
        /// A stored string received under the key Fi, not computed the way StockData.FullInstrument
        /// is.
        /// </summary>
        [DataMember(Name = "Fi", EmitDefaultValue = false)]
        public string FullInstrument { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Eeq { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Ert { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Sec { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Sq { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public KeyStatistics[] Stat { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public CompanyInformation Info { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public AnalystRatings Rt { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public RevenueAndProfits.RevenueAndProfitsDetails[] Rap { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public CashReserves.CashReservesDetails[] Cr { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public FundOwnershipTrend.FundOwnershipTrendDetails[] Fot { get; set; }
    }
}

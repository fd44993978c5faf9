/*
 * Groups the types that describe loan, deposit and credit card rates as nested classes and enums
 * inside RatesEntity, which itself holds no data. A shared Lender base carries institution and
 * product fields, and each subclass adds fields for its own kind of product. NationalAverageRate
 * is the only nested type marked for data contract serialization and the only one with a method,
 * Copy. The filter and product property types pair a category with selectable values, flags and an
 * amount range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class RatesEntity
    {
        public class Range
        {
            public Double Min { get; set; }
            public Double Max { get; set; }
        }

        /// <summary>
        /// Base for every lender row: Rate is a double, while Amount, the identifiers, URLs and
        /// phone number are strings, so any numeric use of Amount means parsing it first.
        /// </summary>
        public class Lender
        {
            public String InstId { get; set; }
            public String InstName { get; set; }
            public String Insturl { get; set; }
            public String Amount { get; set; }
            public String PhoneUrl { get; set; }
            public double Rate { get; set; }
            public String PhoneNumber { get; set; }
            public String ProductId { get; set; }
            public String ProductFriendlyName { get; set; }
        }

        public class MortageLender : Lender
        {
            public String Apr { get; set; }
            public String Fees { get; set; }
            public String Points { get; set; }
        }

        public class HomeEquityLender : Lender
        {
            public bool ClosingCost { get; set; }
            public Double Discount { get; set; }
        }

        public class AutoLoanLender : Lender
        {
            public Double Discount { get; set; }
        }

        public class DepositLender : Lender
        {
            public String LocalizedPFN { get; set; }
        }

        /// <summary>
        /// Credit card row whose rate ranges and intro offers are nested objects holding Min, Max,
        /// Type and Duration as strings; each nested object stays null until assigned.
        /// </summary>
        public class CreditCardLender : Lender
        {
            public class CCRate
            {
                public String Min { get; set; }
                public String Max { get; set; }
                public String Type { get; set; }
            }

            public class IntroRate
            {
                public String Min { get; set; }
                public String Max { get; set; }
                public String Duration { get; set; }
            }

            public String CardName { get; set; }
            public CCRate PurchaseRate { get; set; }
            public CCRate BalanceTransferRate { get; set; }
            public IntroRate PurchaseIntro { get; set; }
            public IntroRate BalanceTransferIntro { get; set; }
            public String AnnualFees { get; set; }
            public String LateFee { get; set; }
        }

        #region NationalAverageRate
        /// <summary>
        /// Marked with DataContract, so only DataMember properties are serialized; Identifier has
        /// no DataMember and is left out of the serialized form.
        /// </summary>
        [DataContract]
        public class NationalAverageRate : IIdentifierModel
        {
            public String Identifier { get; set; }

            [DataMember]
            public string ProductId { get; set; }

            [DataMember]
            public string ProductName { get; set; }

            /// <summary>
            /// Serialized under the key PNmSec and omitted from output when null.
            /// </summary>
            [DataMember(Name = "PNmSec", EmitDefaultValue = false)]
            public string ProductNameSecondary { get; set; }

            [DataMember]
            public string Category { get; set; }

            [DataMember]
            public Double Rate { get; set; }

            [DataMember]
            public Double PrevRate { get; set; }

            /// <summary>
            /// Builds a new instance from ProductId, ProductName, Category, Rate and PrevRate;
            /// Identifier and ProductNameSecondary are not carried over and stay null in the copy.
            /// Each string passes through String.Format with "{0}", which turns a null source into
            /// an empty string, so a ProductId of null becomes "" in the copy while a Rate of 3.5
            /// stays 3.5.
            /// </summary>
            public NationalAverageRate Copy()
            {
                return new NationalAverageRate()
                {
                    ProductId = String.Format(CultureInfo.InvariantCulture, "{0}",this.ProductId),
                    ProductName = String.Format(CultureInfo.CurrentUICulture, "{0}",this.ProductName),
                    Category = String.Format(CultureInfo.CurrentUICulture, "{0}",this.Category),
                    Rate = this.Rate,
                    PrevRate = this.PrevRate
                };
            }
        }
        #endregion

        /// <summary>
        /// Has five members, matching by name the five Lender subclasses above; CategoryFilters
        /// uses this enum, whereas ProductProperties keeps its Category as a string.
        /// </summary>
        public enum Category
        {
            HomeEquity,
            Mortgage,
            Auto,
            Deposit,
            CreditCard
        }

        public enum RangeType
        {
            MortgagePoint,
            DepositAmount,
            DepositPeriod
        }

        /// <summary>
        /// Member names are lowercase, so ToString on a member yields text such as "instname" or
        /// "apr"; most of them match Lender or MortageLender property names when case is ignored.
        /// </summary>
        public enum MortgageMandatoryCols
        {
            instname,
            productid,
            apr,
            rate,
            points,
            fees,
            payment
        }

        public enum MortgageHiddenCols
        {
            instid,
            insturl,
            phone,
            phoneurl
        }

        public class FilterAttributes
        {
            public String AttrName { get; set; }
            public String AttrVal { get; set; }
        }

        public class FilterItem
        {
            public String Value { get; set; }
            public String Label { get; set; }
            public FilterAttributes[] Attributes { get; set; }
        }

        public class CategoryFilters
        {
            public RatesEntity.Category Category { get; set; }
            public String Name { get; set; }
            public String Label { get; set; }
            public List<FilterItem> Values { get; set; }
            public bool MultiSelect { get; set; }
            public String DefaultValue { get; set; }
        }

        public class ProductProperties
        {
            public String ProductId { get; set; }
            public String Category { get; set; }
            public String FriendlyName { get; set; }
            public int RateType { get; set; }
            public int NumberOfPayments { get; set; }
            public int NumberOfPaymentsLimit { get; set; }
            public RatesEntity.Range AmountRange { get; set; }
        }
    }
}

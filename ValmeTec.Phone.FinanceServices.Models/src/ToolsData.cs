/*
 * Result shapes for finance tool calculations: a tax estimate broken into income, deduction,
 * credit and liability figures, and a mortgage result holding a payment amount plus an array of
 * payment breakdown rows.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class ToolsData
    {
        public ToolsData()
        {
        }

        /// <summary>
        /// All values are plain doubles; nothing here rounds, range-checks or derives one figure
        /// from another.
        /// </summary>
        public class TaxEstimation
        {
            public double AverageTaxRate { get; set; }
            public double MarginalRate { get; set; }
            public double GrossIncome { get; set; }
            public double QualifiedContributions { get; set; }
            public double AdjustedGrossIncome { get; set; }
            public double StandardDeductions { get; set; }
            public double Exemptions { get; set; }
            public double TaxableIncome { get; set; }
            public double TaxLiability { get; set; }
            public double ChildTaxCredits { get; set; }
            public double EstimatedTaxLiability { get; set; }
        }

        public class MortgagePaymentDetail
        {
            public double InitialBalance { get; set; }
            public double Payment { get; set; }
            public double Interest { get; set; }
            public double Principle { get; set; }
            public double FinalBalance { get; set; }
        }

        public class MortgageCalculatorData
        {
            public double MonthlyPayment { get; set; }
            /// <summary>
            /// Stays null until assigned, since nothing in this class creates the array.
            /// </summary>
            public MortgagePaymentDetail[] Monthly { get; set; }
        }
    }
}

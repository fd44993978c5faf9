namespace ValmeTec.Phone.FinanceServices.Models
{
    /// <summary>
    /// Cash dividend class
    /// </summary>
    public class CashDividends
    {
        /// <summary>
        /// Default Ctor
        /// </summary>
        public CashDividends()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="excludingDate">Excluding date</param>
        /// <param name="amountPaid">Amount paid</param>
        public CashDividends(double excludingDate, double amountPaid)
        {
            // Ed is held as a double, not a DateTime, so callers must convert it themselves.
            Ed = excludingDate;
            Ap = amountPaid;            
        }

        /// <summary>
        /// Excluding date
        /// </summary>
        public double Ed
        {
            get;
            set;
        }

        /// <summary>
        /// Amount paid
        /// </summary>
        public double Ap
        {
            get;
            set;
        }
    }
}

/*
 * Plain model of five string properties, Eeq, Ert, Tkr, Sec and Nm, without serialization
 * attributes.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class Peers
    {
        public string Eeq { get; set; }

        public string Ert { get; set; }

        public string Tkr { get; set; }

        public string Sec { get; set; }

        public string Nm { get; set; }
    }
}

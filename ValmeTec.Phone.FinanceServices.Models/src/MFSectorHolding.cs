/*
 * Plain model holding only a Tkr string, with no serialization attributes.
 */
namespace ValmeTec.Phone.FinanceServices.Models
{
    public class MFSectorHolding
    {
        public string Tkr { get; set; }
    }
}

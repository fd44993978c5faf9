/*
 * Plain model implementing IIdentifierModel, adding an Entity string beside the Identifier.
 */
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class GeneralData : IIdentifierModel
    {
        public string Identifier { get; set; }

        public string Entity { get; set; }
    }
}

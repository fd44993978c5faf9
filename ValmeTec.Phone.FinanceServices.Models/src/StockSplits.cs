/*
 * Holds three doubles, Ed, Sf and St, with no logic; each reads as zero until set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using ValmeTec.Phone.Common;
using ValmeTec.Phone.Common.ViewModels;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class StockSplits
    {
        public double Ed { get; set; }
        
        public double Sf { get; set; }

        public double St { get; set; }
    }

}

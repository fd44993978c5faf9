/*
 * Holds one double, Ed, with no logic; until set it reads as zero.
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
    public class StockDividends
    {
        public double Ed { get; set; }
    }
}

/*
 * Holds two strings, K and V, as a plain pair with no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace ValmeTec.Phone.FinanceServices.Models
{
    public class StaticExchange
    {
        public string K { get; set; }

        public string V { get; set; }
    }
}

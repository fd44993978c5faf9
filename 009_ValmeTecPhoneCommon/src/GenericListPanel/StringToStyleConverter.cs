using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ValmeTec.Phone.Common.GenericListPanel
{
	public partial class StringToStyleConverter : IValueConverter
	{
		/// <summary>
		/// One-way only: this part returns null for any value.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter,
								  System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}

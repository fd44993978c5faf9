using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ValmeTec.Phone.Common.GenericListPanel
{
	public partial class StringToStyleConverter : IValueConverter
	{
		/// <summary>
		/// The style that the application's resources hold under the given name; null for no name
		/// or an unknown one.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter,
							  System.Globalization.CultureInfo culture)
		{
			var key = value as string;
			return key != null && Application.Current.Resources.Contains(key) ? Application.Current.Resources[key] : null;
		}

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

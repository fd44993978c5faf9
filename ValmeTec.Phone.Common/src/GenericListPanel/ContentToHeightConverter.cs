using System;
using System.Globalization;
using System.Windows.Data;

namespace ValmeTec.Phone.Common.GenericListPanel
{
	/// <summary>
	/// Converts an empty string into a height that may be used to omit some label.
	/// </summary>
	public class ContentToHeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return 0;
			}

			var stringValue = value as String;
			if (stringValue != null)
			{
				// Empty or whitespace-only text gives height 0, which hides the element.
				if (String.IsNullOrEmpty(stringValue) || String.IsNullOrWhiteSpace(stringValue))
				{
					return 0;
				}
			}

			// NaN means auto height, so non-empty text and any non-string value keep their natural
			// size.
			return Double.NaN;
		}

		/// <summary>
		/// One-way only: any value converts back to null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}

/*
 * Negates a bool for one-way WPF bindings, such as enabling a control while a flag is false.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;






namespace BELVIVEL.Common
{
	[ValueConversion(typeof(bool), typeof(bool))]
	public class InvertBoolConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast throws InvalidCastException or NullReferenceException for non-bool
			// or null values.
			return (!(bool)value);
		}

		// ConvertBack is not supported, the converter is for OneWay bindings.
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

/*
 * Picks a segment's corner radius from its index, the segment count and a base radius: the first
 * segment rounds its left corners, the last rounds its right corners, and the rest stay square.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BELVIVEL.Controls
{
	internal class CornerRadiusConverter : IMultiValueConverter
	{
		public static CornerRadiusConverter Instance = new CornerRadiusConverter();

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var index = (int)values[0];
			var numberOfTabs = (int)values[1];
			var cornerRadius = (double)values[2];
			var halfCornerRadius = cornerRadius / 2;
			// Halving comes first, so a radius of 10 gives 5. When there is only one segment,
			// index 0 matches here first, so only its left corners are rounded.
			if (index == 0)
			{
				return new CornerRadius(halfCornerRadius, 0, 0, halfCornerRadius);
			}
			if (numberOfTabs == index + 1)
			{
				return new CornerRadius(0, halfCornerRadius, halfCornerRadius, 0);
			}
			return new CornerRadius();
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

/*
 * Turns a bound string into a Visibility, so an element shows only when the string has text; null,
 * empty or non-string values collapse it, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;


namespace SubscriptionUI.ClassObjects
{
    /// <summary>
    /// Converts a string to a visibility value.
    /// </summary>
    [ValueConversion(typeof(String), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance that bindings can reference instead of creating their own converter.
        /// </summary>
        public static StringToVisibilityConverter Instance = new StringToVisibilityConverter();

        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string szContent = value as string;
            // Collapsed rather than Hidden, so an empty value also gives up its layout space.
            return (string.IsNullOrEmpty(szContent)) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion // Public Methods
    }
}

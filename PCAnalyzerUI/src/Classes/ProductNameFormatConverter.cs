using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PCAnalyzerUI.Classes
{
    public class ProductNameFormatConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// value must be a string format containing {0}, for example "About {0}". A null value
        /// makes string.Format throw, and a non-string value throws InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string originalValue = (string)value;

            //
            // Note: The resource string holds a format specifier that is replaced
            //  by the localized module name (for example, "About {0}").
            //
            return string.Format(originalValue, Properties.Resources.IDS_MODULE_NAME);
        }

        /// <summary>
        /// Only one-way use is supported; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}

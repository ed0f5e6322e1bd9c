/*
 * Binding converter between a tweak's localized value text and a check box state: only the exact
 * enabled text maps to true, and a bool maps back to the enabled or disabled text.
 */
using SystemTweakUI.Properties;
using System;
using System.Windows.Data;

namespace SystemTweakUI.Classes
{
    public class CheckBoxValueConverter : System.Windows.Data.IValueConverter
    {
        private string enableValue = Resources.IDS_Enabled;
        private string disableValue = Resources.IDS_Disabled;
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exact string comparison against the resource text; value must be non-null.
            if (value.ToString() == enableValue)
                return true;

            return false;
        }
        
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // bool.Parse accepts only True or False text, ignoring case, and throws
            // FormatException on anything else.
            if (bool.Parse(value.ToString()))
                return enableValue;

            return disableValue;
        }
    }
}

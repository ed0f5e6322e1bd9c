/*
 * Maps a localized system-load label to a level of 1, 2 or 3 for WPF bindings and supports only
 * one-way conversion.
 */
using System.Windows;

namespace PCAnalyzerUI
{
    internal class SystemLoadColorConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object i_Value, System.Type i_Type, object i_Param, System.Globalization.CultureInfo i_Culture)
        {
            // A value that isn't a string becomes null here.
            string sSystemLoad = i_Value as string;

            if (sSystemLoad == Globals.GetString("IDS_LOW"))
                return 1;

            if (sSystemLoad == Globals.GetString("IDS_MEDIUM"))
                return 2;

            // The high-load text, null and any unmatched label all give 3.
            return 3;
        }

        public object ConvertBack(object i_Value, System.Type i_Type, object i_Param, System.Globalization.CultureInfo i_Culture)
        {
            // Two-way bindings that write back through this converter throw.
            throw new System.NotSupportedException();
        }
    }
}

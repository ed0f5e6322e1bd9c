/*
 * Converts a bool into WPF Visibility the opposite way to the usual converter: true hides the
 * element and false shows it. Being a MarkupExtension, it can be used inline in XAML without
 * declaring a resource.
 */
using System;



using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using System.Globalization;

namespace BELVIVEL.Common
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InverseBooleanToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public static InverseBooleanToVisibilityConverter Instance = new InverseBooleanToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for null or non-bool input. Collapsed also frees the layout space,
            // unlike Hidden.
            return ((bool)value ? Visibility.Collapsed : Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // XAML always gets the one shared static instance, since the converter keeps no state.
            return Instance;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Data;


namespace SubscriptionUI.ClassObjects
{
    /// <summary>
    /// Used to create string regions from multiple properties which get
    /// bound to one or more TextBlocks in order to create formatted text.
    /// </summary>
    public class MultiBindingValueConverter : UIElement, IMultiValueConverter
    {
#region Property Definitions

        /// <summary>
        /// Dependency property used as the String.Format mask.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(
            "StringFormat",
            typeof(String),
            typeof(MultiBindingValueConverter),
            new UIPropertyMetadata(string.Empty)
        );
        
        /// <summary>
        /// The class derives from UIElement so StringFormat can be a dependency property, set or
        /// bound in XAML.
        /// </summary>
        public string StringFormat
        {
            get
            {
                return (string)GetValue(StringFormatProperty);
            }
            set
            {
                SetValue(StringFormatProperty, value);
            }
        }

#endregion // Property Definitions

#region Public Methods

        /// <summary>
        /// values arrive in binding order, so {0} is the first binding; e.g. "{0} of {1}" with 3
        /// and 5 gives "3 of 5". An index past the last value makes string.Format throw
        /// FormatException.
        /// </summary>
        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // Make sure that StringFormat has been set,
            // otherwise just return an empty string.
            if (StringFormat == string.Empty)
            {
                return string.Empty;
            }

            // Construct the formatted string.
            return string.Format(StringFormat, values);
        }

        /// <summary>
        /// Conversion is one way; a TwoWay binding through this converter throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

#endregion // Public Methods
    }
}

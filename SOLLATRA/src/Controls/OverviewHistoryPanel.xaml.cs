/*
 * History panel that, outside the designer, binds itself to the main view model and lists
 * HistoryInfoCollection as the space-saved history. SpaceSavedTextConverter is a one-way binding
 * converter that turns a byte total into display text through FormatBytes. As a markup extension
 * it hands every XAML use the same static instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



using System.Windows.Controls.Primitives;
using System.ComponentModel;
using static BELVIVEL.Common.Commands;
using SOLLATRA.ViewModel;
using SOLLATRA.Data;
using SOLLATRA.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;


namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverviewHistoryPanel.xaml
    /// </summary>
    public partial class OverviewHistoryPanel : UserControl
    {

        public OverviewHistoryPanel()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = MainViewModel.MainVM;
                this.SpaceSavedHistory.ItemsSource = MainViewModel.MainVM.HistoryInfoCollection;
            }

        }

    }

    /// <summary>
    /// Shows a byte count (the saved-space total) as SOLLATRA shows sizes, e.g. "15.00 MB".
    /// </summary>
    class SpaceSavedTextConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// This one instance is what ProvideValue returns, so every use in XAML shares it.
        /// </summary>
        private static SpaceSavedTextConverter Instance = new SpaceSavedTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The boxed value is unboxed as long first, because a boxed long can only be unboxed
            // to long; the long is then cast to ulong for FormatBytes.
            return ((ulong)(long)value).FormatBytes();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; a binding that tries to write text back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }
    }
}

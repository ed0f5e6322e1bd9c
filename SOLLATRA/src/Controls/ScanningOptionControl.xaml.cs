/*
 * Code-behind for a scanning-option row that reports checkbox clicks to its bound ScanningSection
 * through OnCheckChanged.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Data;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for ScanningOptionControl.xaml
    /// </summary>
    public partial class ScanningOptionControl : UserControl
    {
        public ScanningOptionControl()
        {
            InitializeComponent();
        }

        void OnScanOptionCheckboxClick(object sender, RoutedEventArgs e)
        {
            ScanningSection scanSection = null;
            // Clicks are ignored when the DataContext is null or is not a ScanningSection.
            if (DataContext != null)
            {
                scanSection = DataContext as ScanningSection;
                if (scanSection != null)
                {
                    scanSection.OnCheckChanged();
                }
            }
        }
    }
}

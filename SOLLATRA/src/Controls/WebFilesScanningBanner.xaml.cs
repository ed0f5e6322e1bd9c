/*
 * Banner whose stop button halts the shared web files scan and returns the web files tab to its
 * start view.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesScanningBanner.xaml
    /// </summary>
    public partial class WebFilesScanningBanner : UserControl
    {
        public WebFilesScanningBanner()
        {
            InitializeComponent();
        }

        private void buttonStopScan_Click(object sender, RoutedEventArgs e)
        {
            WebFilesViewModel.WebFilesVM.Stop();
            WebFilesTabItem.WebFilesContainer.SwitchToView(WebFilesTabItem.WebFilesView.Start);
        }
    }
}

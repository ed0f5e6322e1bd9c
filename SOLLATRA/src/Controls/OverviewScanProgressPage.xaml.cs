/*
 * Overview scan progress page. When the page loads, it resets ProgressPercent to 0 and turns the
 * Overview tab toggle off. When the progress list loads, it re-enables the stop button, binds to
 * the main view model, sets the overview state to Scanning and starts AllInOneScan. Stop calls
 * StopScan and disables the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SOLLATRA.ViewModel;
using SOLLATRA.Data;
namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverviewScanProgressPage.xaml
    /// </summary>
    public partial class OverviewScanProgressPage
    {
        #region Ctor.

        public OverviewScanProgressPage()
        {
            InitializeComponent();

        }

        #endregion

        #region Methods & Events.

        private void lstScanProgress_Loaded(object sender, RoutedEventArgs e)
        {
            // The button text and enabled state are reset each time the list loads, which undoes
            // the "Canceled" state left by an earlier stop.
            btnStopScan.Content = SOLLATRA.Properties.Resources.IDS_Overview_ScanProgress_StopScan;
            btnStopScan.IsEnabled = true;

            DataContext = MainViewModel.MainVM;
            lstScanProgress.ItemsSource = MainViewModel.MainVM.LstScanningOption;

            // The state is set to Scanning before AllInOneScan is called.
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Scanning);
            MainViewModel.MainVM.AllInOneScan();
        }

        private void btnStopScan_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewModel.MainVM.StopScan();
            // Disabling the button stops a second StopScan request from the same button.
            btnStopScan.Content = "Canceled";
            btnStopScan.IsEnabled = false;
        }

        private void OverviewProgressPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.MainVM.ProgressPercent = 0;
            MainControl.SollatraMainControl.SetTabToggleButtonStatus("Overview", false);
        }

        #endregion
    }
}

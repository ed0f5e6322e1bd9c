/*
 * Shows scan progress. On Loaded it subscribes to the view model's task-state event and starts a
 * scan; any state change asks the container to switch pages, and Unloaded removes the
 * subscription.
 */
using System.Windows;
using System.Windows.Controls;

using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
  /// <summary>
  /// Interaction logic for DupFinderScanning.xaml
  /// </summary>
  public partial class DupFinderScanning
  {
    private readonly DuplicatesFinderViewModel _vm;

    public DupFinderScanning()
    {
      _vm = DuplicatesFinderViewModel.DuplicatesVM;
      this.DataContext = _vm;
      InitializeComponent();
      this.lstScanTarget.ItemsSource = _vm.ScanProgressList;

      this.Loaded += this.OnLoaded;
      this.Unloaded += this.OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // The handler is attached before Scan, so a state change raised by the scan is received
      // here.
      _vm.DupTaskStateChangeEvent += new DuplicatesFinderViewModel.DupTaskStateChangeHandler(OnTaskStateChanged);
      _vm.Scan();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      _vm.DupTaskStateChangeEvent -= new DuplicatesFinderViewModel.DupTaskStateChangeHandler(OnTaskStateChanged);
    }

    /// <summary>
    /// The state value is not inspected, so any change, including Finish or a stop, switches pages.
    /// </summary>
    private void OnTaskStateChanged(object sender, DuplicatesFinderViewModel.DupTaskState state)
    {
      DupFinderContainer.DPContainer.SwitchPage();
    }

    private void OnStop(object sender, RoutedEventArgs e)
    {
      _vm.StopScan();
    }

    private void DupFinderScanning_OnLoaded(object sender, RoutedEventArgs e)
    {
      // Turns off the duplicate-finder tab toggle while this page is loaded.
      MainControl.SollatraMainControl.SetTabToggleButtonStatus("DuplicateFilesFinder", false);
    }
  }
}

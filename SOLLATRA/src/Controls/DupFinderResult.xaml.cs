/*
 * Runs the duplicate finder's results page. Its constructor wires the search-target panel's
 * add-folder and delete-folder events and the results panel's delete event to the shared
 * DuplicatesFinderViewModel. On Loaded it binds the duplicate list and category views to the view
 * model's collections and sets up the rescan controls. A rescan puts the panel into a busy state,
 * starts the view model's scan and listens for its task-state event. On Finish it rebinds the
 * views and restores the panel. Custom folders picked in a folder browser are added to, and
 * removed from, the view model's scan target list.
 */
using System.Windows;
using System.Windows.Forms;

using SOLLATRA.Data;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
  /// <summary>
  /// Interaction logic for DupFinderResult.xaml
  /// </summary>
  public partial class DupFinderResult
  {
    /// <summary>
    /// Holds the shared view model instance, which this page, DupFinderScanning and
    /// DuplicatesReporter all read at construction.
    /// </summary>
    private readonly DuplicatesFinderViewModel _vm;

    public DupFinderResult()
    {
      _vm = DuplicatesFinderViewModel.DuplicatesVM;
      InitializeComponent();

      // These subscriptions are made once per instance in the constructor. The rescan and stop
      // handlers are attached on each Loaded instead.
      this.searchTargetPanel.AddCustomFolderEvent +=
        new SearchTargetPanel.AddCustomFolderHandler(this.OnAddCustomFolder);
      this.searchTargetPanel.DeleteCustomFolderEvent +=
        new SearchTargetPanel.DeleteCustomFolderHandler(this.OnDeleteCustomFolder);

      this.scanResultsPanel.DeleteFiles +=
        new DuplicatesReporter.DeleteFilesHandler(this.OnDeleteFiles);

      this.Loaded += this.OnLoaded;
    }

    private void OnAddCustomFolder(object sender, RoutedEventArgs e)
    {
      var folderDlg = new FolderBrowserDialog
      {
        Description = Properties.Resources.IDS_TEXT_ChooseACustomFolder
      };
      // Only an OK result adds a target; a cancelled dialog leaves the list unchanged.
      var result = folderDlg.ShowDialog();
      if (result == System.Windows.Forms.DialogResult.OK)
      {
        var selectedPath = folderDlg.SelectedPath;
        // The selected path is used as both constructor arguments, and the new custom folder
        // starts unselected.
        var target = new ScanTarget(selectedPath, selectedPath, ScanTargetType.CustomFolder, isSelected: false);
        _vm.ScanTargetList.Add(1, target);
      }
    }

    private void OnDeleteCustomFolder(object sender, RoutedEventArgs e)
    {
      // The panel passes the folder path as the sender, so a sender that is not a string is
      // ignored.
      var targetFolder = sender as string;
      if (targetFolder != null)
      {
        foreach (var scanTarget in DuplicatesFinderViewModel.DuplicatesVM.ScanTargetList)
        {
          // The path has to match exactly, and only custom-folder targets are considered. The
          // break stops after the first match, so at most one target is removed.
          if (scanTarget.TargetType == (int)ScanTargetType.CustomFolder && scanTarget.FullPath == targetFolder)
          {
            _vm.ScanTargetList.Remove(1, scanTarget);
            break;
          }
        }
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Init is called after ItemsSource is set, so the list starts from the view model's current
      // collection.
      this.scanResultsPanel._dupFileList.ItemsSource = _vm.DFCollection;
      this.scanResultsPanel._dupFileList.Init();

      this.categoryBar.DataContext = _vm.CategoryList;
      this.categoryInfo.ItemsSource = _vm.CategoryList;

      // The rescan area is shown but its button starts disabled when the page loads.
      this.searchTargetPanel.stackRescan.Visibility = Visibility.Visible;
      this.searchTargetPanel.btnRescan.IsEnabled = false;

      MainControl.SollatraMainControl.SetWizardBar(Util.BackRescanClose);

      // These handlers are removed before being added on every Loaded, so each load keeps a
      // single subscription.
      this.searchTargetPanel.RescanEvent -= new SearchTargetPanel.RescanHandler(OnRescan);
      this.searchTargetPanel.StopScanEvent -= new SearchTargetPanel.RescanHandler(OnStopScan);
      this.searchTargetPanel.RescanEvent += new SearchTargetPanel.RescanHandler(OnRescan);
      this.searchTargetPanel.StopScanEvent += new SearchTargetPanel.RescanHandler(OnStopScan);
    }

    private void OnRescan(object sender, RoutedEventArgs e)
    {
      // This reverses the idle layout: the animation and stop button are shown, and target editing
      // is locked until the scan finishes or is stopped.
      searchTargetPanel.GIFAnimate.Visibility = Visibility.Visible;
      searchTargetPanel.GIFAnimate.StartAnimate();
      searchTargetPanel.btnRescan.Visibility = Visibility.Collapsed;
      searchTargetPanel.btnStopScan.Visibility = Visibility.Visible;
      searchTargetPanel.lstSearchTargets.IsEnabled = false;
      searchTargetPanel.btnAddFolder.IsEnabled = false;
      // Progress entries are reset, and the rescan flag is set, before Scan starts.
      _vm.InitScanProgressList();
      _vm.IsRescan = true;
      _vm.Scan();

      _vm.DupModelState = DuplicatesFinderViewModel.DupTaskState.Scanning;
      // Removed before being subscribed on every rescan, so OnTaskEvent runs once per state change.
      _vm.DupTaskStateChangeEvent -= new DuplicatesFinderViewModel.DupTaskStateChangeHandler(this.OnTaskEvent);
      _vm.DupTaskStateChangeEvent += new DuplicatesFinderViewModel.DupTaskStateChangeHandler(this.OnTaskEvent);
    }

    private void OnStopScan(object sender, RoutedEventArgs e)
    {
      // This undoes the busy state that OnRescan sets, then asks the view model to stop.
      searchTargetPanel.btnRescan.Visibility = Visibility.Visible;
      searchTargetPanel.btnStopScan.Visibility = Visibility.Collapsed;
      searchTargetPanel.btnStopScan.IsEnabled = true;
      searchTargetPanel.GIFAnimate.Visibility = Visibility.Hidden;
      searchTargetPanel.lstSearchTargets.IsEnabled = true;
      searchTargetPanel.btnAddFolder.IsEnabled = true;
      _vm.StopScan();
    }

    private void OnTaskEvent(object sender, DuplicatesFinderViewModel.DupTaskState state)
    {
      // Every other state is ignored, so the panel stays busy until a Finish arrives.
      if (state == DuplicatesFinderViewModel.DupTaskState.Finish) // scan is finished
      {
        // Rebinding picks up whatever collections the view model holds after the scan, so the
        // views show the new results.
        this.categoryBar.DataContext = _vm.CategoryList;
        this.categoryInfo.ItemsSource = _vm.CategoryList;
        this.scanResultsPanel._dupFileList.ItemsSource = _vm.DFCollection;
        this.scanResultsPanel._dupFileList.Init();

        searchTargetPanel.GIFAnimate.StopAnimate();
        // The explicit false on the next line overrides whatever this call set, so rescan starts
        // disabled after each finished scan.
        searchTargetPanel.EnableRescanButtonBySelectedItem();
        searchTargetPanel.btnRescan.IsEnabled = false; // scan result => 'false'
        searchTargetPanel.GIFAnimate.Visibility = Visibility.Hidden;
        searchTargetPanel.btnRescan.Visibility = Visibility.Visible;
        searchTargetPanel.btnStopScan.Visibility = Visibility.Collapsed;
        searchTargetPanel.lstSearchTargets.IsEnabled = true;
        searchTargetPanel.btnAddFolder.IsEnabled = true;
      }
    }

    private void OnDeleteFiles(object sender, RoutedEventArgs e)
    {
      // DuplicatesReporter raises this after recomputing CategoryList. Rebinding shows the new
      // counts in the category bar and info list.
      this.categoryBar.DataContext = _vm.CategoryList;
      this.categoryInfo.ItemsSource = _vm.CategoryList;
    }
  }
}

/*
 * Page that starts a large-file scan. When loaded outside the designer, it marks the
 * LargeFilesFinder tab toggle as on and initialises the view model's ScanTargetList. When
 * unloaded, it writes the target statuses back through UpdateTargetStatusToDataBase. The Scan
 * button initialises the scan, sets the task state to Scanning and then asks the container to
 * switch pages.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using BELVIVEL.Common;
using static BELVIVEL.Common.Commands;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// User control page to start a large file scan.
    /// </summary>
    public partial class LargeFilesStartScanPage : UserControl
    {
        public LargeFilesStartScanPage()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The shared view model is only picked up at run time; in the designer _vm stays
                // null.
                _vm = LargeFilesFinderViewModel.LargeFilesVM;
            }
        }

        private LargeFilesFinderViewModel _vm;

        #region Event

        private void OnScan(object sender, RoutedEventArgs e)
        {
            // The scan is initialised and the state set to Scanning before SwitchPage runs, so the
            // view model is already in Scanning state when the container changes page.
            LargeFilesFinderViewModel.LargeFilesVM.InitScan();
            LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Scanning;
            LargeFilesTabItem.LargeFilesContainer.SwitchPage();
        }

        private void StartScanPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            MainControl.SollatraMainControl.SetTabToggleButtonStatus("LargeFilesFinder", true);
            _vm.ScanTargetList.Init(0);
        }

        private void StartScanPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm.ScanTargetList.UpdateTargetStatusToDataBase(0);
        }

        #endregion


    }

}

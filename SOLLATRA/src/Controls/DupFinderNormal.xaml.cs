using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Controls;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for DupFinderNormal.xaml
    /// </summary>
    public partial class DupFinderNormal
    {
        /// <summary>
        /// Main ViewModel
        /// </summary>
        private readonly ViewModel.DuplicatesFinderViewModel _vm;

        /// <summary>
        /// Construction
        /// </summary>
        public DupFinderNormal()
        {
            _vm = ViewModel.DuplicatesFinderViewModel.DuplicatesVM;
            InitializeComponent();
        }

        /// <summary>
        /// On Scan Now
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScanNow(object sender, RoutedEventArgs e)
        {
            // The progress list is reset before the state becomes Scanning, so the scanning view
            // starts from fresh progress.
            _vm.InitScanProgressList();
            _vm.TaskScanMode = ViewModel.ScanMode.Individule;
            _vm.DupModelState = ViewModel.DuplicatesFinderViewModel.DupTaskState.Scanning;
            // DPContainer creates a container if none exists yet.
            DupFinderContainer.DPContainer.SwitchPage();
        }

        /// <summary>
        /// On Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DupFinderNormal_OnLoaded(object sender, RoutedEventArgs e)
        {
            MainControl.SollatraMainControl.SetTabToggleButtonStatus("DuplicateFilesFinder", true);
            // Loads the scan targets kept under key 1; unloading writes them back under the same
            // key, so both must stay in step.
            _vm.ScanTargetList.Init(1);
        }

        /// <summary>
        /// On Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DupFinderNormal_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves the user's target choices when leaving the start view, including when
            // switching to the scan.
            _vm.ScanTargetList.UpdateTargetStatusToDataBase(1);
        }
    }
}

/*
 * Shows scan progress for each selected action and moves the wizard on when the scan ends or is
 * stopped. On load it sets the wizard bar, turns off the junk-cleaner tab toggle and binds the
 * action list. A task event reporting Finish sets ScanFinish and asks the container to show the
 * results. Stopping returns the state to Ready, which takes the container back to its start page
 * and rebuilds the pages.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for junkfilescanning.xaml
	/// </summary>
	public partial class JunkFileScanning : UserControl
	{
	    private readonly JunkFileViewModel _vm;
		public JunkFileScanning()
		{
            _vm = JunkFileViewModel.JunkFileVM;
            this.DataContext = _vm;
			this.InitializeComponent();
            Loaded += OnLoad;
		}

	    private void OnLoad(object sender, RoutedEventArgs e)
	    {
            MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.BUTTON_BACK | BELVIVEL.Controls.BUTTONS.BUTTON_FAQ);
            MainControl.SollatraMainControl.SetTabToggleButtonStatus("JunkFilesCleaner", false);
            this.lstSelectedAction.ItemsSource = _vm.SelectedActions;
		}

        private void OnTaskEvent(object sender, TaskEventArgs e)
        {
	        // Only Finish moves the wizard on; other task states are ignored here.
	        if (e.TaskState == UserTaskState.Finish)
            {
                 _vm.JunkModelState = JunkFileViewModel.JunkTaskState.ScanFinish;
                JunkFileContainer.JFContainer.SwitchPage();
            }
        }

        private void OnStopScan(object sender, RoutedEventArgs e)
        {
            _vm.Stop();
            // Ready rather than ScanFinish sends the container back to the start page instead of
            // showing partial results.
            _vm.JunkModelState = JunkFileViewModel.JunkTaskState.Ready;
            JunkFileContainer.JFContainer.SwitchPage();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, a width of 830 leaves 800, split as name 300, state 100, found count 45
            // and summary 355.
            var totalWidth = lstSelectedAction.ActualWidth - 30;

            colName.Width = 3 * (totalWidth / 8);
            colState.Width = totalWidth / 8;
            colFoundCount.Width = 45;
            colScanSummary.Width = totalWidth / 2 - 45;
        }        
	}
}

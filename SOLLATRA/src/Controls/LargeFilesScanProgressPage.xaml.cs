/*
 * Runs a large-file scan when the progress page loads and moves the large-files container to its
 * next page when the scan ends. The page listens to the shared view model's TaskEvent and turns
 * the info button into a stop button during the scan. On a finish or cancel it switches pages; a
 * cancel first marks the scan over and fills the results and category lists.
 */
using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;
using System.ComponentModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for LargeFilesScanProgressPage.xaml
	/// </summary>
	public partial class LargeFilesScanProgressPage : UserControl
	{
		LargeFilesFinderViewModel _vm;

		public LargeFilesScanProgressPage()
		{
			InitializeComponent();

			// In the designer the view model singleton is never touched, so the page can render
			// without it.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;


			_vm = LargeFilesFinderViewModel.LargeFilesVM;
			DataContext = _vm;
		}


		private void ScanProgressPage_Loaded(object sender, RoutedEventArgs e)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			MainControl.SollatraMainControl.SetTabToggleButtonStatus("LargeFilesFinder", false);

			// event handler for scan complete
			LargeFilesFinderViewModel.LargeFilesVM.TaskEvent += OnTaskEvent;

			_vm.InitScanProgressList();
			lstScanProgress.ItemsSource = _vm.ScanProgressList;
			btnInfo.Content = Properties.Resources.IDS_LARGEFILE_STOPSCAN;
			btnInfo.Click += OnStopScan;
			// The TaskEvent handler is attached before StartScan, so events raised by the scan
			// reach OnTaskEvent.
			_vm.StartScan(ScanMode.Individule);
				
		}

		void OnStopScan(object sender, RoutedEventArgs e)
		{
			_vm.StopScan();
			// Stopping sets the task state to ScanFinish directly and relabels the button as
			// completed.
			_vm.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.ScanFinish;
			btnInfo.Content = Properties.Resources.IDS_LARGEFILE_SCANCOMPLETED;
		}

		
		private void OnTaskEvent(object sender, TaskEventArgs e)
		{
			if (e.TaskState == UserTaskState.Finish)
			{
				// first unregister the event handler
				_vm.TaskEvent -= OnTaskEvent;

				// unregister btninfo click event as well
				btnInfo.Click -= OnStopScan;
				btnInfo.Content = Properties.Resources.IDS_LARGEFILE_SCANCOMPLETED;

				LargeFilesTabItem.LargeFilesContainer.SwitchPage();
			}
			else if (e.TaskState == UserTaskState.Canceled)
			{
				// A cancel does not pass through the Finish branch, so the results and categories
				// are filled here before the page switch.
				_vm.IsScanOver = true;

				// update info viewmodel
				_vm.FillScanResults();
				_vm.FillCategoryList();


				LargeFilesTabItem.LargeFilesContainer.SwitchPage();
			}
			else
			{
				// do nothing
			}
		}

		private void btnInfo_Click(object sender, RoutedEventArgs e)
		{
			// update info viewmodel
			_vm.FillScanResults();
			_vm.FillCategoryList();


			LargeFilesTabItem.LargeFilesContainer.SwitchPage();
		}
	}
}

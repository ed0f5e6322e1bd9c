/*
 * Shows the large-file scan results: a filtered, sorted file grid, a category bar, and a
 * search-target panel that can rescan or stop. Type choices swap the grid's source to one of the
 * view model's per-type lists, and size choices set the grid's byte threshold. Deletes go through
 * a confirmation dialog before the view model removes the files and the categories are refilled.
 * Rescan and stop handlers are attached on load and detached on unload. A rescan also subscribes
 * to TaskEvent, and once the state reaches ScanFinish the category bar is refreshed and the panel
 * returns to idle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BELVIVEL.Common;
using static BELVIVEL.Common.Commands;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;
using System.Collections.Generic;
using System.ComponentModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for LargeFilesScanResultsPage.xaml
	/// </summary>
	public partial class LargeFilesScanResultsPage : UserControl
	{
		LargeFilesFinderViewModel _vm;

		public LargeFilesScanResultsPage()
		{
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			_vm = LargeFilesFinderViewModel.LargeFilesVM;

            // SetItemsSource re-attaches the size filter to the new list's view, and the default
            // sort then orders it largest first.
            LargeFileList.SetItemsSource(_vm.LargeFilesList);
            LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
		}


		private void ScanResultsPage_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			searchTargetPanel.stackRescan.Visibility = System.Windows.Visibility.Visible;
			// The rescan button starts disabled on each load.
			searchTargetPanel.btnRescan.IsEnabled = false;

			_vm.FillCategoryList();

			// need a force refresh
			categoryBar.DataContext = null;
			categoryInfo.ItemsSource = null;
			categoryBar.DataContext = _vm.CategoryList;
			categoryInfo.ItemsSource = _vm.CategoryList;


			MainControl.SollatraMainControl.SetWizardBar(BUTTONS.RE_SCAN);


			// Each load adds these handlers and each unload removes them, which keeps one
			// subscription while the page is shown.
			searchTargetPanel.RescanEvent += OnRescan;
			searchTargetPanel.StopScanEvent += OnStopScan;
		}

		private void LargeFiles_OnDelete(object sender, RoutedEventArgs e)
		{
			// When the ExpiredMessage command can run, it runs instead of the delete and nothing
			// is removed.
			if (ExpiredMessage.CanExecute(null, this))
			{
				ExpiredMessage.Execute(null, this);
				return;
			}
			
			// get the select items
			List<FileObject> allSelectedFiles = _vm.GetSelectedFiles();
			DeleteConfirmDialog confirmDialog = new DeleteConfirmDialog();
			confirmDialog.Owner = Application.Current.MainWindow;
			confirmDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			confirmDialog.DataContext = allSelectedFiles;
			bool? result = confirmDialog.ShowDialog();
			if (result == true)
			{
				List<FileObject> toDeleteFiles = new List<FileObject>();
				foreach (var file in allSelectedFiles)
				{
					// IsSelected is read again after the dialog closes, so only files still marked
					// true at that point are deleted; false or null ones are skipped.
					bool? isSelected = file.IsSelected;
					if (isSelected == true)
					{
						toDeleteFiles.Add(file);
					}
				}

				// The ShredDeleteFiles setting is passed to the view model together with the list
				// of files.
				_vm.DeleteFiles(toDeleteFiles, SettingsVM.VM.ShredDeleteFiles);

				RefreshCategoryBar();
			}
		}


		private void OnOpenTargetFolder(object sender, MouseButtonEventArgs e)
		{
			// Acts only on a left double-click, and passes the selected file's path to
			// OpenFileByExplorer. Selections that are not FileObject are ignored.
			if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
			{
				FileObject file = LargeFileList.SelectedItem as FileObject;
				if (file != null)
				{
					SOLLATRAUtilities.OpenFileByExplorer(file.FullPath);
				}
			}
		}

		private void ScanResultsPage_OnUnLoaded(object sender, RoutedEventArgs e)
		{
			MainControl.SollatraMainControl.SetWizardBar(BUTTONS.NONE);

			searchTargetPanel.RescanEvent -= OnRescan;
			searchTargetPanel.StopScanEvent -= OnStopScan;
		}


		private void CBFileterType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				// Tags "0" to "6" pick large, music, video, image, app, document and other files.
				// Each case sets the mode, swaps the grid source and reapplies the size-descending
				// sort. Any other tag changes nothing.
				string tag = (e.AddedItems[0] as ComboBoxItem).Tag as string;
				switch (tag)
				{
					case "0":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.LargeFiles);
						LargeFileList.SetItemsSource(_vm.LargeFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "1":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Music);
						LargeFileList.SetItemsSource(_vm.MusicFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "2":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Video);
						LargeFileList.SetItemsSource(_vm.VideoFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "3":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Image);
						LargeFileList.SetItemsSource(_vm.ImageFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "4":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Apps);
						LargeFileList.SetItemsSource(_vm.AppFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "5":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Document);
						LargeFileList.SetItemsSource(_vm.DocFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					case "6":
						_vm.SetFilterMode(LargeFilesFinderViewModel.LargeFilesFilterMode.Others);
						LargeFileList.SetItemsSource(_vm.OthersFilesList);
                        LargeFileList.SetDefaultSortColumn("Size", ListSortDirection.Descending);
						break;

					default:
						break;

				}
			}
		}

		private void CBFilterSize_OnSelectedChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				// An unrecognised tag leaves the threshold at 0, so every file of non-negative
				// size passes.
				int filterSize = 0;
				string tag = (e.AddedItems[0] as ComboBoxItem).Tag as string;
				switch (tag)
				{
					case "0":
						// Tag "0" gives 1,048,576 bytes. Tag "4" gives 1,073,741,824 bytes, which
						// still fits in an int.
						filterSize = 1024 * 1024;
						break;

					case "1":
						filterSize = 1024 * 1024 * 10;
						break;

					case "2":
						filterSize = 1024 * 1024 * 50;
						break;

					case "3":
						filterSize = 1024 * 1024 * 100;
						break;

					case "4":
						filterSize = 1024 * 1024 * 1024;
						break;					
					default:
						break;

				}
				LargeFileList.FilterSize = filterSize;
			}
		}

		private void FilterBySize_OnChecked(object sender, RoutedEventArgs e)
		{
			LargeFileList.FilterSize = 1024 * 1024 * 10;
		}

		private void FilterBySize_OnUnChecked(object sender, RoutedEventArgs e)
		{
			// -1 is below any non-negative size, so every file passes the filter.
			LargeFileList.FilterSize = -1;
		}

		private void OnRescan(object sender, RoutedEventArgs e)
		{
			searchTargetPanel.GIFAnimate.Visibility = Visibility.Visible;
			searchTargetPanel.GIFAnimate.StartAnimate();
			searchTargetPanel.btnRescan.Visibility = Visibility.Hidden;
			searchTargetPanel.btnStopScan.Visibility = Visibility.Visible;
			searchTargetPanel.lstSearchTargets.IsEnabled = false;
			searchTargetPanel.btnAddFolder.IsEnabled = false;

			_vm.InitScanProgressList();
			_vm.IsRescan = true;
			// Removed before being added, so repeated rescans keep a single subscription.
			_vm.TaskEvent -= OnTaskEvent;
			_vm.TaskEvent += OnTaskEvent;
			// The progress list, rescan flag and TaskEvent subscription are set up before InitScan
			// and StartScan, so the new scan's events reach OnTaskEvent.
			_vm.InitScan();

			_vm.StartScan(_vm.TaskScanMode);

			// update task status
			_vm.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Scanning;
		}

		private void OnStopScan(object sender, RoutedEventArgs e)
		{
			searchTargetPanel.btnRescan.Visibility = Visibility.Visible;
			searchTargetPanel.btnStopScan.Visibility = Visibility.Hidden;
			searchTargetPanel.GIFAnimate.Visibility = Visibility.Collapsed;
			searchTargetPanel.lstSearchTargets.IsEnabled = true;
			searchTargetPanel.btnAddFolder.IsEnabled = true;

			// The panel returns to its idle look before the view model is told to stop.
			_vm.StopScan();
		}

		private void OnTaskEvent(object sender, TaskEventArgs e)
		{
			// Checks the view model's TaskState rather than the event's state, so events raised
			// while the state is anything else leave the panel untouched.
			if (_vm.TaskState == LargeFilesFinderViewModel.LargeFilesTaskState.ScanFinish)
			{
				// refresh category list
				RefreshCategoryBar();

				// stop animation
				searchTargetPanel.GIFAnimate.StopAnimate();
				// The rescan button becomes visible again but stays disabled, as it is on load.
				searchTargetPanel.btnRescan.IsEnabled = false;
				searchTargetPanel.GIFAnimate.Visibility = Visibility.Collapsed;
				searchTargetPanel.btnRescan.Visibility = Visibility.Visible;
				searchTargetPanel.btnStopScan.Visibility = Visibility.Hidden;
				searchTargetPanel.lstSearchTargets.IsEnabled = true;
				searchTargetPanel.btnAddFolder.IsEnabled = true;
			}
		}

		private void RefreshCategoryBar()
		{
			// FillCategoryList refills the category data. The control properties are then cleared
			// and reassigned, because setting the same CategoryList instance again would not make
			// the bindings re-read it.
			_vm.FillCategoryList();

			// need a force refresh
			categoryBar.DataContext = null;
			categoryInfo.ItemsSource = null;
			categoryBar.DataContext = _vm.CategoryList;
			categoryInfo.ItemsSource = _vm.CategoryList;
		}
	}
}

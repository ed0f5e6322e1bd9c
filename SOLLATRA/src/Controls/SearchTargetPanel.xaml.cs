/*
 * Manages the scan target list of whichever finder view model is the DataContext, either
 * LargeFilesFinderViewModel or DuplicatesFinderViewModel. Custom folders come in through a folder
 * browser dialog and are removed when an image whose Tag holds the path is clicked. Each removal,
 * check or uncheck works out again whether any target is selected, stores the answer in
 * HasSelectedItem and enables or disables btnRescan to match. Rescan and stop clicks are passed on
 * to subscribers of RescanEvent and StopScanEvent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SOLLATRA.Data;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for SearchTargetPanel.xaml
	/// </summary>
	public partial class SearchTargetPanel : UserControl, INotifyPropertyChanged
	{
		public delegate void AddCustomFolderHandler(object sender, RoutedEventArgs e);
		public event AddCustomFolderHandler AddCustomFolderEvent;

		public delegate void DeleteCustomFolderHandler(object sender, RoutedEventArgs e);
		public event DeleteCustomFolderHandler DeleteCustomFolderEvent;

		public delegate void RescanHandler(object sender, RoutedEventArgs e);
		public event RescanHandler RescanEvent;

		public event RescanHandler StopScanEvent;

		/// <summary>
		/// Backing field for HasSelectedItem; true when at least one target in the table has
		/// IsSelected equal to true.
		/// </summary>
		bool _hasSelectedItem;

		public SearchTargetPanel()
		{
			InitializeComponent();
			// HasSelectedTarget asserts on the DataContext type, so it must not run in the designer.
			if (!DesignerProperties.GetIsInDesignMode(this))
				Loaded += OnLoad;
		}

		/// <summary>
		/// Sets the initial selection state; unlike the check handlers it does not set
		/// btnRescan.IsEnabled.
		/// </summary>
		private void OnLoad(object sender, RoutedEventArgs e)
		{
			HasSelectedItem = HasSelectedTarget();
		}

		/// <summary>
		/// Adds the chosen folder as a CustomFolder target under the tab that matches the view
		/// model type. A folder already in the list is refused with a formatted message rather than
		/// added twice, and cancelling the dialog adds nothing.
		/// </summary>
		private void OnAddCustomFolder(object sender, RoutedEventArgs e)
		{

			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.Description = "Choose a custom folder";
			System.Windows.Forms.DialogResult result = dialog.ShowDialog();

			if (result == System.Windows.Forms.DialogResult.OK)
			{ 
				string folderPath = dialog.SelectedPath; 
				SOLLATRA.Data.ScanTarget target = new ScanTarget(folderPath, folderPath, ScanTargetType.CustomFolder,false);


				if(DataContext is LargeFilesFinderViewModel)
				{
					if(!(DataContext as LargeFilesFinderViewModel).IsExistOnScanTarget(folderPath))
						(DataContext as LargeFilesFinderViewModel).ScanTargetList.Add((int)LargeFileTab.LargeFile, target);
					else
					{
						string stringCollectResult = string.Format(Properties.Resources.IDS_RepeatScanTarget,folderPath);
						MessageBox.Show(stringCollectResult);
					}
				}
				else if(DataContext is DuplicatesFinderViewModel)
				{
					if(!(DataContext as DuplicatesFinderViewModel).IsExistOnScanTarget(folderPath))
						(DataContext as DuplicatesFinderViewModel).ScanTargetList.Add((int)LargeFileTab.Duplicates, target);
					else
					{
						string stringCollectResult = string.Format(Properties.Resources.IDS_RepeatScanTarget,folderPath);
						MessageBox.Show(stringCollectResult);
					}
				}
			}
		}

		/// <summary>
		/// Removes the first CustomFolder target whose FullPath equals the clicked image's Tag,
		/// leaving targets of other types with the same path. A sender that is not an Image, or a
		/// Tag that is not a string, does nothing.
		/// </summary>
		private void OnDeleteCustomFolder(object sender, MouseButtonEventArgs e)
		{
			Image img = sender as Image;
			if(img != null)
			{
				string str = img.Tag as string;
				if (str != null)
				{
					if (DataContext is LargeFilesFinderViewModel)
					{
						foreach( var target in (DataContext as LargeFilesFinderViewModel).ScanTargetList)
						{
							if( target.TargetType == (int)ScanTargetType.CustomFolder	&&
								target.FullPath == str)
							{
								(DataContext as LargeFilesFinderViewModel).ScanTargetList.Remove((int)LargeFileTab.LargeFile,target);
								// A removed folder may have been the only selected target, so the
								// button state is worked out again.
								EnableRescanButtonBySelectedItem();
								// Leaves the loop straight after the removal, so enumeration does
								// not go on over the changed table.
								break;
							}
						}
					}
					else
					{
						foreach( var target in (DataContext as DuplicatesFinderViewModel).ScanTargetList)
						{
							if( target.TargetType == (int)ScanTargetType.CustomFolder	&&
								target.FullPath == str)
							{
								(DataContext as DuplicatesFinderViewModel).ScanTargetList.Remove((int)LargeFileTab.Duplicates,target);
								EnableRescanButtonBySelectedItem();
								break;
							}
						}
					}
				}
			}
		}


		public bool HasSelectedItem
		{
			get { return _hasSelectedItem; }
			set
			{
				_hasSelectedItem = value;
				OnPropertyChanged("HasSelectedItem");
			}
		}

		/// <summary>
		/// Returns true on the first target whose nullable IsSelected is true. False and null
		/// (indeterminate) both count as not selected, and an empty table gives false.
		/// </summary>
		private bool HasSelectedTarget()
		{
			ScanTargetTable table;
			if (DataContext is LargeFilesFinderViewModel)
			{
				table = (DataContext as LargeFilesFinderViewModel).ScanTargetList;
			}
            else
            {
			Trace.Assert(DataContext is DuplicatesFinderViewModel);
			table = (DataContext as DuplicatesFinderViewModel).ScanTargetList;
            }


			foreach (var target in table)
			{
				if (target.IsSelected.GetValueOrDefault() && target.IsSelected.HasValue)
					return true;
			}
			return false;
		}

		private void OnChecked(object sender, RoutedEventArgs e)
		{
			EnableRescanButtonBySelectedItem();

		}

		private void OnUnchecked(object sender, RoutedEventArgs e)
		{
			EnableRescanButtonBySelectedItem();

		}

		/// <summary>
		/// Public so other code can refresh the panel; sets HasSelectedItem, which raises
		/// PropertyChanged, then enables btnRescan only when some target is selected.
		/// </summary>
		public void EnableRescanButtonBySelectedItem()
		{
			HasSelectedItem = HasSelectedTarget();

			btnRescan.IsEnabled = HasSelectedItem;
		}

		#region event INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		private void btnRescan_Click(object sender, RoutedEventArgs e)
		{
			if (RescanEvent != null)
				RescanEvent(sender, e);
		}

		private void btnStopScan_Click(object sender, RoutedEventArgs e)
		{
			if (StopScanEvent != null)
				StopScanEvent(sender, e);
		}
	}
}

/*
 * Shows the junk-file cleaner's list of clean actions from a shared view model, keeps a tri-state
 * header check box in step with the per-action check boxes, and enables the scan control only
 * while at least one action is selected. On load it puts the view model in overview mode and
 * rebuilds the actions. On unload it saves the chosen categories to the settings view model.
 * Starting a scan runs the view model's scan and then switches the container page.
 */
using System.Windows;
using System.Windows.Controls;
using BELVIVEL.Controls;
using SOLLATRA.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;
using SOLLATRA.Properties;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for JunkFileNormal.xaml
	/// </summary>
	public partial class JunkFileNormal : UserControl
	{
		readonly JunkFileViewModel _vm;

		public JunkFileNormal()
		{
			_vm = JunkFileViewModel.JunkFileVM;
			// The DataContext is set before InitializeComponent so XAML bindings resolve against
			// the shared view model from the start; lstActions exists only after
			// InitializeComponent.
			DataContext = _vm;
			
			InitializeComponent();
			lstActions.ItemsSource = _vm.JunkActions;

			Loaded += OnLoad;
			Unloaded += JunkFileNormal_Unloaded;
		}

		void JunkFileNormal_Unloaded(object sender, RoutedEventArgs e)
		{
			JunkFileViewModel.CleanCategories cleanCategories = _vm.GetSelectedActions();
			// The selection is stored as the int value of the CleanCategories result, so it
			// outlives the control.
			SettingsVM.VM.SavedCleanCategories = (int)cleanCategories;
		}

		private void OnLoad(object sender, RoutedEventArgs e)
		{
			MainControl.SollatraMainControl.SetTabToggleButtonStatus("JunkFilesCleaner", true);
			_vm.SetOverViewMode(true);
			_vm.InitActions();
			UpdateTitleCheckBox();
			 txtScanNow.IsEnabled = (chkTitle.IsChecked == true || chkTitle.IsChecked == null);
		}

		private void OnStartScan(object sender, RoutedEventArgs e)
		{
			// At least one selected action is required, and the loop stops at the first one it
			// finds.
			bool mustSelected = false;
			foreach (var action in _vm.JunkActions)
			{
				if(action.IsSelected)
				{
					mustSelected = true;
					break;
				}
			}

			if(!mustSelected)
			{
				MessageBox.Show(Properties.Resources.IDS_TEXT_Junk_SelectOneAction);
				return;
			}
				
			_vm.Scan();
			JunkFileContainer.JFContainer.SwitchPage();

		}

		private void OnTitleCheckBoxClicked(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox)
			{
				CheckBox chkTitleBox = (sender as CheckBox);
				if (chkTitleBox.IsChecked == true)
				{
					// all selected
					foreach (var action in _vm.JunkActions)
					{
						action.IsSelected = true;
					}
				}
				else if (chkTitleBox.IsChecked == false)
				{
					// no selection
					foreach (var action in _vm.JunkActions)
					{
						action.IsSelected = false;
					}
				}
				else
				{
					// A click normally leaves the box true or false, so an indeterminate value
					// here is asserted as unexpected.
					System.Diagnostics.Trace.Assert(false);
				}
				txtScanNow.IsEnabled = (chkTitleBox.IsChecked == true || chkTitleBox.IsChecked == null);
			}
		}

		private void UpdateTitleCheckBox()
		{
			bool allSelected = true;
			bool noSelection = true;
			foreach (var action in _vm.JunkActions)
			{
				if (!action.IsSelected)
				{
					allSelected = false;
				}

				if (action.IsSelected)
				{
					noSelection = false;
				}
			}

			// Example: three actions with one selected clears both flags, which gives the
			// indeterminate null state. With an empty list both flags stay true, so the header
			// shows checked.
			if (allSelected == false && noSelection == false)
			{
				chkTitle.IsChecked = null;
			}
			else if (allSelected)
			{
				chkTitle.IsChecked = true;
			}
			else
			{
				chkTitle.IsChecked = false;
			}
			// The scan control is enabled when the header is checked (all selected) or
			// indeterminate (some selected), and disabled only when none is selected.
			txtScanNow.IsEnabled = (chkTitle.IsChecked == true || chkTitle.IsChecked == null);
		}

		private void OnCellCheckBoxClicked(object sender, RoutedEventArgs e)
		{
			UpdateTitleCheckBox();
		}
	}
	
}

/*
 * Lists scan findings as selectable actions and starts the clean. A three-state title checkbox
 * mirrors the rows. UpdateTitleCheckBox derives its value from the rows after load and after each
 * row click, and clicking the title sets every row to match it. The Clean Now button is enabled
 * when the title is checked or mixed, and it is switched off on load when the scan found nothing.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.Controls;
using SOLLATRA.ViewModel;
using System.Diagnostics;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for junkfilescanresult.xaml
	/// </summary>
	public partial class JunkFileScanResult : UserControl
	{
	    private readonly JunkFileViewModel _vm;
		public JunkFileScanResult()
		{
            _vm = JunkFileViewModel.JunkFileVM;
			this.InitializeComponent();
            this.lstResult.ItemsSource = _vm.SelectedActions;
            this.Loaded += OnLoaded;
		}

	    private void OnLoaded(object sender, RoutedEventArgs e)
	    {
            // Rebinding on every load picks up whatever collection the view model holds at that
            // moment.
            this.lstResult.ItemsSource = _vm.SelectedActions;
            MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.BUTTON_BACK_END | BELVIVEL.Controls.BUTTONS.BUTTON_FAQ);

            UpdateTitleCheckBox();

            // This runs after UpdateTitleCheckBox, so disabling the button overrides the enable
            // that the update may have set.
            if (_vm.FoundCount == 0)
            {
                this.JunkScanResCalloutTitle1.Text = Properties.Resources.ResourceManager.GetString("IDS_WEB_Congratulations");
                this.btnCleanNow.IsEnabled = false;
            }
	    }

        private void OnCleaning(object sender, RoutedEventArgs e)
        {
            // When the expired-message command can run, it takes over and no clean starts.
            if(BELVIVEL.Common.Commands.ExpiredMessage.CanExecute(null, this))
            {
                BELVIVEL.Common.Commands.ExpiredMessage.Execute(null, this);
                return;
            }
            _vm.Clean();
            // SwitchPage then shows the page selected by the state that Clean left.
            JunkFileContainer.JFContainer.SwitchPage();
        }

        private void OnTitleCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // Clicking cycles the title box to true or false. The null state only comes from
            // UpdateTitleCheckBox.
            if(sender is CheckBox)
            {
                var cb = sender as CheckBox;
                if(cb.IsChecked == true)
                {
                    foreach (var action in _vm.SelectedActions)
                        action.IsSelected = true;
                }
                else
                    if (cb.IsChecked == false)
                    {
                        foreach (var action in _vm.SelectedActions)
                            action.IsSelected = false;
                    }
                else
                    Trace.Assert(false);

                // Because a click leaves the box true or false, the button ends up enabled only
                // when the title box is checked.
                btnCleanNow.IsEnabled = cb.IsChecked == true || cb.IsChecked == null;
            }
        }

        void UpdateTitleCheckBox()
        {
             // Both flags start true, so an empty list gives a checked title. For example, with 3
             // rows and 1 selected both flags clear, giving null (mixed) and an enabled button;
             // with none selected, isUncheckAll stays true, giving false and a disabled button.
             var isCheckAll = true;
             var isUncheckAll = true;
             foreach (var action in _vm.SelectedActions)
             {
                 if (!action.IsSelected)
                     isCheckAll = false;
                 if (action.IsSelected)
                     isUncheckAll = false;
             }

             if (isCheckAll || isUncheckAll)
             {
                 if (isCheckAll)
                     chkTitle.IsChecked = true;
                 else
                     chkTitle.IsChecked = false;
             }
             else
                 chkTitle.IsChecked = null;

             btnCleanNow.IsEnabled = chkTitle.IsChecked == true || chkTitle.IsChecked == null;
        }

        void OnCellCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // A row click only recomputes the title state and the button.
            UpdateTitleCheckBox();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, a width of 630 leaves 600, split as checkbox 35, description 265 and
            // other 300.
            var totalWidth = lstResult.ActualWidth - 30;

            colCheck.Width = 35;
            colDescription.Width = totalWidth / 2 - 35;
            colOther.Width = totalWidth / 2;
        }        
	}
}

/*
 * Shows a running junk clean for the shared view model's selected actions and lets the user stop
 * it. The list is bound on load rather than in the constructor. Stopping marks the task
 * CleanFinish and asks the container to switch pages, which shows the clean result page.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for junkfilecleaning.xaml
	/// </summary>
	public partial class JunkFileCleaning : UserControl
	{
	    private readonly JunkFileViewModel _vm;
		public JunkFileCleaning()
		{
            _vm = JunkFileViewModel.JunkFileVM;
			this.InitializeComponent();
            Loaded += OnLoad;
		}

	    private void OnLoad(object sender, RoutedEventArgs e)
	    {
            MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.BUTTON_BACK | BELVIVEL.Controls.BUTTONS.BUTTON_FAQ);

            this.lstResult.ItemsSource = _vm.SelectedActions;
	    }

        private void OnStop(object sender, RoutedEventArgs e)
        {
            _vm.Stop();
            // The state has to be set before SwitchPage is called, because SwitchPage chooses the
            // page from it.
            _vm.JunkModelState = JunkFileViewModel.JunkTaskState.CleanFinish;
            JunkFileContainer.JFContainer.SwitchPage();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width minus 30 is split into two equal halves. For example, 630 gives 300 for
            // each column.
            var totalWidth = lstResult.ActualWidth - 30;

            colDescription.Width = totalWidth / 2;
            colStatus.Width = totalWidth / 2;
        }        
	}
}

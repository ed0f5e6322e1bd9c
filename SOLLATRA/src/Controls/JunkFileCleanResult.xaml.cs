/*
 * Shows the per-action results after junk cleaning, using the shared view model's selected actions
 * as the list source. Once loaded, it leaves only the back/end and FAQ buttons on the wizard bar.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Data;
using SOLLATRA.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for junkfilecleanresult.xaml
	/// </summary>
	public partial class JunkFileCleanResult : UserControl
	{
	    private readonly JunkFileViewModel _vm;
		public JunkFileCleanResult()
		{
            _vm = JunkFileViewModel.JunkFileVM;
			this.InitializeComponent();
            lstResult.ItemsSource = _vm.SelectedActions;
            Loaded += OnLoaded;
		}

	    private void OnLoaded(object sender, RoutedEventArgs e)
	    {
            MainControl.SollatraMainControl.SetWizardBar(BELVIVEL.Controls.BUTTONS.BUTTON_BACK_END | BELVIVEL.Controls.BUTTONS.BUTTON_FAQ);			
	    }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Thirty units are held back from the list width. For example, a width of 630 gives
            // 600, split as description 300, state image 50 and summary 250.
            var totalWidth = lstResult.ActualWidth - 30;

            colDescription.Width = totalWidth / 2;
            colStateImage.Width = 50;
            colCleanedSummary.Width = totalWidth / 2 - 50;
        }        
	}
}

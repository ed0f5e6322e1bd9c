/*
 * Resets the overview to its waiting state when the start-scan page loads. The task list is
 * cleared before InitializeUserTask rebuilds it, then the overview state is set to Waiting and the
 * Overview tab toggle is switched on.
 */
using SOLLATRA.ViewModel;
using System.Windows;
using System.Windows.Controls;



namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for OverviewStartScanPage.xaml
    /// </summary>
    public partial class OverviewStartScanPage : UserControl
    {
        public OverviewStartScanPage()
        {
            InitializeComponent();
        }

        

        private void OverviewStartScanPage_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.MainVM.Tasks.Clear();
            MainViewModel.MainVM.InitializeUserTask();

            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);

            MainControl.SollatraMainControl.SetTabToggleButtonStatus("Overview", true);

        }       
        
    }
}

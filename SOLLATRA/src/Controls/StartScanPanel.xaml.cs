using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for StartScanPanel.xaml
	/// </summary>
	public partial class StartScanPanel : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout.
		/// </summary>
		public StartScanPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Scan Now of the overview: the progress page starts the all-in-one scan when it loads.
		/// </summary>
		private void OnScanNow(object sender, RoutedEventArgs e)
		{
			MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Scanning);
			OverviewTabItem.OverviewContainer.SwitchPage();
		}
	}
}

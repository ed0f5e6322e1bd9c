using System.Windows;
using System.Windows.Controls;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for StartScanPanel.xaml
	/// </summary>
	public partial class StartScanPanel : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout; this class adds no behaviour.
		/// </summary>
		public StartScanPanel()
		{
			InitializeComponent();
		}
	}
}

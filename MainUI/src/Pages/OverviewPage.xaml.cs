using System.Windows.Controls;

namespace MainUI
{
	/// <summary>
	/// A main-window tab page; a tool run from it shows in ToolContent over the page.
	/// </summary>
	public partial class OverviewPage : UserControl
	{
		public OverviewPage()
		{
			InitializeComponent();
		}
	}
}

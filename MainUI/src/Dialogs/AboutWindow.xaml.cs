using System.Windows;
using WPFData;

namespace MainUI
{
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			InitializeComponent();
			// The version follows the localized label after one space.
			VersionText.Text = Global.LoadString("IDS_VERSION") + " " + ProgramData.Current.Version;
		}
	}
}

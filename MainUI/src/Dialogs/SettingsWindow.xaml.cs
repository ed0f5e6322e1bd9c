using System.Windows;
using System.Windows.Controls;

namespace MainUI
{
	/// <summary>
	/// The settings dialog; SelectTab opens it on the page whose Tag is the given id.
	/// </summary>
	public partial class SettingsWindow : Window
	{
		public SettingsWindow()
		{
			InitializeComponent();
			DataContext = Properties.Settings.Default;
		}

		public void SelectTab(string id)
		{
			SettingsTabControl.SelectedIndex = 0;
			foreach (TabItem tab in SettingsTabControl.Items)
			{
				if (string.Equals(tab.Tag as string, id, System.StringComparison.OrdinalIgnoreCase))
					SettingsTabControl.SelectedItem = tab;
			}
		}
	}
}

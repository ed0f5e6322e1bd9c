using System.Globalization;
using System.Threading;
using System.Windows;
using BELVIVEL.Common;

namespace MainUI
{
	/// <summary>
	/// The main program's start: the culture from Product.cfg (or the system's), then the main
	/// window; the window's settings are saved on exit. Closing the main window ends the program,
	/// also while a cached browser window (add device) is only hidden.
	/// </summary>
	public partial class App : Application
	{
		void OnStartup(object sender, StartupEventArgs e)
		{
			Global.AppCulture = string.IsNullOrEmpty(Config.Culture) ? CultureInfo.CurrentUICulture : new CultureInfo(Config.Culture);
			Thread.CurrentThread.CurrentUICulture = Global.AppCulture;

			new MainWindow().Show();
		}

		void OnExit(object sender, ExitEventArgs e)
		{
			MainUI.Properties.Settings.Default.Save();
		}
	}
}

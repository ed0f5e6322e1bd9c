using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BELVIVEL.Common;

namespace MainUI
{
	/// <summary>
	/// The main program's shared services: texts, images, window placement, programs, help, the
	/// expiry prompt and the table of pages and tools that GotoTool opens.
	/// </summary>
	public static class Global
	{
		public enum WinOS_enum { Unknown, WindowsXP, WindowsVista, Windows7, Windows8, Future }

		/// <summary>
		/// Tab of each page or tool id (0 Overview, 1 Optimize, 2 Security, 3 Maintenance; -1 for a
		/// program that is started), and its tool type: the entry type of a managed tool, the
		/// command of a native tool hosted by ToolHostEx, or the program to start.
		/// </summary>
		static readonly Dictionary<string, KeyValuePair<int, string>> ToolTable = new Dictionary<string, KeyValuePair<int, string>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "home", new KeyValuePair<int, string>(0, "") },
			{ "problems", new KeyValuePair<int, string>(0, "") },
			{ "dashboard", new KeyValuePair<int, string>(0, "") },
			{ "reports", new KeyValuePair<int, string>(0, "") },
			{ "startup manager", new KeyValuePair<int, string>(-1, "StartupCommander.exe") },
			{ "registry editor", new KeyValuePair<int, string>(-1, "RegMagic.exe") },
			{ "programupdate", new KeyValuePair<int, string>(-1, "UpdaterUI.exe") },
			{ "broken_shortcut_cleaner", new KeyValuePair<int, string>(3, "BrokenShortcutCleanerUI.Windows.MainEntrance, BrokenShortcutCleanerUI") },
			{ "registry_fixer", new KeyValuePair<int, string>(3, "RegistryFixerUI.HostControl, RegistryFixerUI") },
			{ "disk_spacesaver", new KeyValuePair<int, string>(3, "SOLLATRA.MainUI, SOLLATRA") },
			{ "program_optimizer", new KeyValuePair<int, string>(1, "ProgramAcceleratorUI.Controls.HostControl, ProgramAcceleratorUI") },
			{ "windows_optimizer", new KeyValuePair<int, string>(1, "SystemTweakUI.Controls.HostControl, SystemTweakUI") },
			{ "pc_analyzer", new KeyValuePair<int, string>(1, "PCAnalyzerUI.HostControl, PCAnalyzerUI") },
			{ "oneclickoptimize", new KeyValuePair<int, string>(1, "oneclickoptimize") },
			{ "oneclickprotect", new KeyValuePair<int, string>(2, "oneclickprotect") },
			{ "oneclickfix", new KeyValuePair<int, string>(3, "oneclickfix") },
			{ "undo-it", new KeyValuePair<int, string>(3, "undo-it") },
		};

		public static CultureInfo AppCulture { get; set; }

		public static WinOS_enum WinOS
		{
			get { return (WinOS_enum)(int)OS.WinOS; }
		}

		/// <summary>
		/// A missing id gives null. %PRODUCT% becomes ProductName.
		/// </summary>
		public static string LoadString(string stringId, LoadStringTransform stringTransform = LoadStringTransform.None)
		{
			CultureInfo culture = AppCulture ?? CultureInfo.CurrentUICulture;
			string str = Properties.Resources.ResourceManager.GetString(stringId, culture);
			if (str == null)
				return null;

			str = str.Replace("%PRODUCT%", Config.ProductName);

			if (stringTransform.HasFlag(LoadStringTransform.NoShortcut))
				str = str.Replace("&", "");
			if (stringTransform.HasFlag(LoadStringTransform.Upper))
				str = culture.TextInfo.ToUpper(str);
			if (stringTransform.HasFlag(LoadStringTransform.Lower))
				str = culture.TextInfo.ToLower(str);
			if (stringTransform.HasFlag(LoadStringTransform.Title))
				str = culture.TextInfo.ToTitleCase(str);

			return str;
		}

		public static ImageSource LoadImage(string path)
		{
			return new ImageUtilities(Assembly.GetExecutingAssembly()).Load<System.Drawing.Bitmap, BitmapImage>(path);
		}

		/// <summary>
		/// Applies the saved bounds, where they are set, kept inside the virtual screen.
		/// </summary>
		public static void FitWindowOnScreen(Window window)
		{
			Properties.Settings settings = Properties.Settings.Default;

			if (!double.IsNaN(settings.MainWindowWidth) && !double.IsInfinity(settings.MainWindowWidth))
				window.Width = Math.Min(settings.MainWindowWidth, SystemParameters.VirtualScreenWidth);
			if (!double.IsNaN(settings.MainWindowHeight) && !double.IsInfinity(settings.MainWindowHeight))
				window.Height = Math.Min(settings.MainWindowHeight, SystemParameters.VirtualScreenHeight);

			if (!double.IsNaN(settings.MainWindowLeft) && !double.IsInfinity(settings.MainWindowLeft))
			{
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				window.Left = Math.Max(SystemParameters.VirtualScreenLeft, Math.Min(settings.MainWindowLeft, SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - window.Width));
			}
			if (!double.IsNaN(settings.MainWindowTop) && !double.IsInfinity(settings.MainWindowTop))
			{
				window.WindowStartupLocation = WindowStartupLocation.Manual;
				window.Top = Math.Max(SystemParameters.VirtualScreenTop, Math.Min(settings.MainWindowTop, SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - window.Height));
			}
		}

		/// <summary>
		/// Starts a program; a relative path is taken from the install folder.
		/// </summary>
		public static void Execute(string path, string arguments, bool useShellExecute)
		{
			if (string.IsNullOrEmpty(path))
				return;

			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo(Path.IsPathRooted(path) ? path : Path.Combine(Config.InstallDir, path), arguments ?? "");
				startInfo.UseShellExecute = useShellExecute;
				Process.Start(startInfo);
			}
			catch (Exception exception)
			{
				Trace.WriteLine(exception.Message);
			}
		}

		/// <summary>
		/// Opens the help file at a topic id, or at its contents when no topic is given.
		/// </summary>
		public static void ShowHelp(object topic)
		{
			if (topic == null)
				System.Windows.Forms.Help.ShowHelp(null, Config.HelpFile, System.Windows.Forms.HelpNavigator.TableOfContents);
			else
				System.Windows.Forms.Help.ShowHelp(null, Config.HelpFile, System.Windows.Forms.HelpNavigator.TopicId, topic.ToString());
		}

		public static void ShowPopupIfExpired()
		{
			MessageBoxResult result = MessageBox.Show(LoadString("IDS_SUBSCRIPTION_HAS_EXPIRED"), LoadString("IDS_RENEW_NOW"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
			if (result == MessageBoxResult.Yes)
				Url.LaunchWithRefId(UrlType.Renewal, RefId.MainUIExpiredWindow);
		}

		/// <summary>
		/// Looks up a page or tool id; an unknown id gives false. No entry counts as expired by
		/// itself: each tool asks Commands.ExpiredMessage before it acts.
		/// </summary>
		public static bool GetTabIndexAndParameters(string id, out int tabIndex, out string toolType, out bool isExpired)
		{
			KeyValuePair<int, string> entry;
			bool found = ToolTable.TryGetValue(id ?? "", out entry);

			tabIndex = found ? entry.Key : -1;
			toolType = found ? entry.Value : null;
			isExpired = false;
			return found;
		}
	}
}

/*
 * Runs the application's main window. It routes tool, settings, help and about commands to tabs,
 * dialogs or external launches, and answers custom window messages through a hook on its Win32
 * window procedure. Leaving the current main tab, navigating and closing all follow one rule: the
 * Done command is sent to the page's ToolContent host first, and if that host still has content
 * the move is dropped or cancelled. m_bIsClosing covers that check during closing so that
 * OnGotoTool ignores requests. IsWindowDisabled is set from WM_ENABLE and drives the adorner that
 * OnLoaded places over the client area.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Data;
using BELVIVEL.Controls;
using BELVIVEL.Common;
using System.Runtime.CompilerServices;
using WPFData;
using MainUI.Properties;

namespace MainUI
{	
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : CustomWindow
	{
		#region Fields and Properties

		/// <summary>
		/// Being static and never set before first use, it starts at DateTime.MinValue, so the
		/// first expired check in CanExecuteExpiredMessage always refreshes from the server; after
		/// that it allows one refresh per minute.
		/// </summary>
		static DateTime lastServerCheck;

		public static readonly DependencyProperty IsWindowDisabledProperty = DependencyProperty.Register(
			"IsWindowDisabled",
			typeof(bool),
			typeof(MainWindow),
			new PropertyMetadata(false));

        /// <summary>
        /// Set true only while OnClosing asks the hosted tool to finish, and reset if that close is
        /// cancelled.
        /// </summary>
        private bool m_bIsClosing; // indicates if app is currently closing

		#endregion


		#region Operations
		
		public MainWindow()
		{
			this.InitializeComponent();
			// AllowsTransparency can only be changed before the window is shown, which is why it
			// is read from settings here in the constructor.
			AllowsTransparency = Properties.Settings.Default.AllowsTransparency;
			Url.BindCommandToWindow(this);			
			// CurrentChanging on the Items collection view gives a cancelable event before any
			// main-tab switch, which OnMainTabChanging uses to keep a tab whose tool stays.
			MainTabControl.Items.CurrentChanging += OnMainTabChanging;
		}

		public bool IsWindowDisabled
		{
			get { return (bool)GetValue(IsWindowDisabledProperty); }
			set { SetValue(IsWindowDisabledProperty, value); }
		}
		
		#endregion


		#region Handlers

		/// <summary>
		/// SourceInitialized is the first point at which the Win32 handle exists, so the message
		/// hook can only be attached here.
		/// </summary>
		void OnSourceInitialized(object sender, EventArgs e)
		{
			Global.FitWindowOnScreen(this);

			IntPtr handle = new WindowInteropHelper(this).Handle;
			HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
		}

		/// <summary>
		/// A static guard shared by every instance: it holds WM_ACTIVATION while that message is
		/// being handled and 0 otherwise.
		/// </summary>
		private static uint m_nMessageBeingProcessed = (uint)0;

		IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool bHandled)
		{
			if (msg == (int)MESSAGE.WM_BRINGTOTOP)
			{
				BringToTop();
				bHandled = true;
				return IntPtr.Zero;
			}

			if (msg == (int)MESSAGE.WM_ISMAINAPPWINDOW)
			{
				bHandled = true;
				return new IntPtr(1);
			}

			// avoid recursive processing of the activation message
			if (msg == (int)MESSAGE.WM_ACTIVATION && wParam.ToInt32() == unchecked((int)0x80071B93)
				&& m_nMessageBeingProcessed != MESSAGE.WM_ACTIVATION)
			{
				// The guard is set before SNC runs and cleared after it, so a second matching
				// activation that arrives during the call skips this branch and falls through to
				// the checks below.
				m_nMessageBeingProcessed = MESSAGE.WM_ACTIVATION;

				bHandled = true;
				// A failed HRESULT from SNC closes the window, which runs OnClosing and its tool
				// check like any other close.
				if (!HRESULT.SUCCEEDED(AsriopInterop.SNC()))
				{
					Close();
				}

				m_nMessageBeingProcessed = 0;
				return IntPtr.Zero;
			}

			if (msg == (int)MESSAGE.WM_REFRESHDATA || msg == (int)MESSAGE.WM_SUBSCRIPTION)
			{
				ProgramData.Refresh();
				bHandled = true;
				return IntPtr.Zero;
			}

			switch (msg)
			{
				case (int)MESSAGE.WM_ENABLE:
					{
						// In Win32 WM_ENABLE a zero wParam means the window was disabled, so
						// IsWindowDisabled becomes true and the bound adorner appears.
						IsWindowDisabled = 0 == wParam.ToInt32();
					}
					break;

				case 0x020A: // WM_MOUSEWHEEL
					{						
						// The return inside the loop sends the wheel message only to the first
						// HwndHost found under the tab control, and a zero result marks it
						// handled. When no hosted window exists the loop does nothing and WPF
						// keeps the message.
						foreach (HwndHost host in MainTabControl.FindVisualChildren<HwndHost>(true))
						{
							IntPtr result = Win32.SendMessage(host.Handle, msg, wParam.ToInt32(), lParam.ToInt32());
							if (result == IntPtr.Zero)
							{
								bHandled = true;
							}
							return result;
						}
					}
					break;
			}

			return IntPtr.Zero;		
		}

		void OnSettings(object sender, ExecutedRoutedEventArgs e)
		{
			var settingsWindow = new SettingsWindow();
			settingsWindow.Owner = this;
			settingsWindow.SelectTab(e.Parameter as string);
			settingsWindow.ShowDialog();

			// ShowDialog blocks until the settings window closes, so this refresh sees any
			// settings just changed.
			RefreshTab();
		}

		void RefreshTab()
		{
			// Only the tool shown in the current page's OverviewTabControl is refreshed; a page
			// without that control, or content that is not an IToolUI, is left alone.
			FrameworkElement mainTab = MainTabControl.SelectedContent as FrameworkElement;
			TabControl tabControl = mainTab.FindName("OverviewTabControl") as TabControl;
			if (tabControl != null)
			{
				ContentControl toolContent = tabControl.SelectedContent as ContentControl;
				IToolUI tool = toolContent.Content as IToolUI;
				if (tool != null)
				{
					tool.Refresh();
				}
			}
		}

		void OnAbout(Object sender, ExecutedRoutedEventArgs e)
		{
			Window w;

			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
				w = new InfoWindow();
            else
				w = new AboutWindow();

			w.Owner = this;
            w.ShowDialog();
		}

		void OnExpiredMessage(object sender, ExecutedRoutedEventArgs e)
		{			
			Global.ShowPopupIfExpired();
		}

		void CanExecuteExpiredMessage(object sender, CanExecuteRoutedEventArgs e)
		{
			// Expired means the subscription state is known and no days remain. The server is
			// asked again only when it looks expired, and then at most once a minute: with the
			// last check at 10:00:00, a query at 10:00:40 uses the cached state and one at
			// 10:01:05 refreshes it.
			bool expired = ProgramData.Current.IsSubscriptionStateKnown && ProgramData.Current.SubscriptionDaysLeft <= 0;
			if (expired && DateTime.Now > lastServerCheck.AddMinutes(1))
			{				
				ProgramData.RefreshSerialNumberData();
				expired = ProgramData.Current.IsSubscriptionStateKnown && ProgramData.Current.SubscriptionDaysLeft <= 0;
				lastServerCheck = DateTime.Now;
			}

			e.CanExecute = expired;
		}

		void OnGotoTool(object sender, ExecutedRoutedEventArgs e)
		{
            FrameworkElement mainTab = MainTabControl.SelectedContent as FrameworkElement;

			string param = e.Parameter as string;
			string commandID = param;
			string autoCommand = string.Empty;

			// The first ';', ',' or '|' splits the parameter: "oneclickfix|run" gives commandID
			// "oneclickfix" and autoCommand "run", and any later separators stay inside
			// autoCommand.
			int index = param.IndexOfAny(new char[] { ';', ',', '|' });
            if (index != -1)
            {
                commandID = param.Substring(0, index);
                autoCommand = param.Substring(index + 1);
            }

			if (m_bIsClosing || string.IsNullOrEmpty(commandID))
				return;

			// A "settings" suffix runs the settings command with the command id as its parameter
			// instead of navigating.
			if (autoCommand.ToLower() == "settings")
			{
				Commands.Settings.Execute(commandID, this);
				return;
			}

			// Done goes to the current page's tool before any navigation, so a request goes ahead
			// only once the tool host is empty.
			ContentControl toolHost = mainTab.FindName("ToolContent") as ContentControl;
            if (toolHost != null && toolHost.Content != null)
            {
                BELVIVEL.Common.Commands.Done.Execute(null, toolHost);
                // A tool that stays keeps its tab, as in OnMainTabChanging.
                if (toolHost.HasContent)
                    return;
            }

            int tabindex;
			string tooltype;
			bool isexpired = false;
			if (!Global.GetTabIndexAndParameters(commandID, out tabindex, out tooltype, out isexpired))
				return;

			// For a tool marked as expired, the expired popup replaces it only while
			// CanExecuteExpiredMessage still reports expiry; otherwise the tool opens as usual.
			if (isexpired && BELVIVEL.Common.Commands.ExpiredMessage.CanExecute(null, this))
            {
                BELVIVEL.Common.Commands.ExpiredMessage.Execute(null, this);
                return;
            }

			// The four overview ids select the main tab, read SelectedContent again because it now
			// refers to the new page, then pick its sub-tab: home 0, problems 1, dashboard 2,
			// reports 3.
			switch (commandID.ToLower())
			{
				case "home":
					MainTabControl.SelectedIndex = tabindex;
					mainTab = MainTabControl.SelectedContent as FrameworkElement;
					TabControl overviewTabs = mainTab.FindName("OverviewTabControl") as TabControl;
					if (overviewTabs != null)
						overviewTabs.SelectedIndex = 0;
					break;

				case "problems":
					MainTabControl.SelectedIndex = tabindex;
					mainTab = MainTabControl.SelectedContent as FrameworkElement;
					overviewTabs = mainTab.FindName("OverviewTabControl") as TabControl;
					if (overviewTabs != null)
						overviewTabs.SelectedIndex = 1;
					break;

				case "dashboard":
					MainTabControl.SelectedIndex = tabindex;
					mainTab = MainTabControl.SelectedContent as FrameworkElement;
					overviewTabs = mainTab.FindName("OverviewTabControl") as TabControl;
					if (overviewTabs != null)
						overviewTabs.SelectedIndex = 2;
					break;

				case "reports":
					MainTabControl.SelectedIndex = tabindex;
					mainTab = MainTabControl.SelectedContent as FrameworkElement;
					overviewTabs = mainTab.FindName("OverviewTabControl") as TabControl;
					if (overviewTabs != null)
						overviewTabs.SelectedIndex = 3;
					break;

                case "startup manager":
                case "registry editor":
                    Global.Execute(tooltype, null, true);
                    break;

                case "programupdate":
					Global.Execute(tooltype, null, true);
					break;

				// The three one-click ids differ from the default only in first marking a health
				// category to fix. A non-empty autoCommand is appended after '|', so tool type "T"
				// with "run" becomes "T|run".
				case "oneclickoptimize":
					StatusMonitor.SetCategoryToFix(SYSTEM_HEALTH_CATEGORY.SHC_IsDiskOptimized);
					MainTabControl.SelectedIndex = tabindex;
					if (!string.IsNullOrEmpty(autoCommand))
						tooltype += "|" + autoCommand;

					Commands.RunTool.Execute(tooltype, MainTabControl.SelectedContent as ContentControl);
					break;

				case "oneclickprotect":
					StatusMonitor.SetCategoryToFix(SYSTEM_HEALTH_CATEGORY.SHC_IsSecurityManaged);
					MainTabControl.SelectedIndex = tabindex;
					if (!string.IsNullOrEmpty(autoCommand))
						tooltype += "|" + autoCommand;

					Commands.RunTool.Execute(tooltype, MainTabControl.SelectedContent as ContentControl);
					break;

				case "oneclickfix":
					StatusMonitor.SetCategoryToFix(SYSTEM_HEALTH_CATEGORY.SHC_IsMaintained);
					MainTabControl.SelectedIndex = tabindex;
					if (!string.IsNullOrEmpty(autoCommand))
						tooltype += "|" + autoCommand;

					Commands.RunTool.Execute(tooltype, MainTabControl.SelectedContent as ContentControl);
					break;

				default:
					MainTabControl.SelectedIndex = tabindex;
					if (!string.IsNullOrEmpty(autoCommand))
						tooltype += "|" + autoCommand;

					Commands.RunTool.Execute(tooltype, MainTabControl.SelectedContent as ContentControl);
					break;
			}

		}

		void OnHelp(object sender, ExecutedRoutedEventArgs e)
		{
			Global.ShowHelp(e.Parameter);
		}

		void BringToTop()
		{
			if (WindowState == WindowState.Minimized)
				WindowState = WindowState.Normal;

			// Setting Topmost to true and then back to its old value raises the window above
			// others without leaving it topmost.
			bool isTop = Topmost;
			Topmost = true;
			Topmost = isTop;
		}

		void OnLoaded(object sender, RoutedEventArgs e)
		{		
			// To ensure that window is disabled when dialog is displayed.
			WindowDisabledAdorner adorner = new WindowDisabledAdorner(this.ClientArea);
			{
				// BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so the
				// adorner shows only while IsWindowDisabled is true.
				Binding binding = new Binding() { Source = this, Path = new PropertyPath("IsWindowDisabled"), Converter = new BooleanToVisibilityConverter() };
				adorner.SetBinding(WindowDisabledAdorner.VisibilityProperty, binding);
			}

			AdornerLayer.GetAdornerLayer(ClientArea).Add(adorner);

			if (Properties.Settings.Default.Maximized)
			{
				WindowState = System.Windows.WindowState.Maximized;
			}
		}

		void OnExecute(object sender, ExecutedRoutedEventArgs e)
		{
			string path = e.Parameter as string;
			Global.Execute(path, null, true);
		}

		void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (!AllowsTransparency)
				return;

			// Each double-click steps down a cycle: 1 becomes 0.8, 0.8 becomes 0.4, and 0.4 or
			// anything lower goes back to 1.
			if (0.8 < Opacity)
				Opacity = 0.8;
			else if (0.4 < Opacity)
				Opacity = 0.4;
			else
				Opacity = 1;
		}

		private void OnEnableNavigation(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = HelperData.Instance.EnableNavigation;
		}

		private void OnClosing(object sender, CancelEventArgs e)
        {
			// RestoreBounds gives the normal-state bounds even while maximized or minimized. These
			// settings are written before the tool check below, so a cancelled close still updates
			// them.
			Properties.Settings.Default.MainWindowLeft = this.RestoreBounds.Left;
			Properties.Settings.Default.MainWindowTop = this.RestoreBounds.Top;
			Properties.Settings.Default.MainWindowWidth = this.RestoreBounds.Width;
			Properties.Settings.Default.MainWindowHeight = this.RestoreBounds.Height;
			Properties.Settings.Default.Maximized = this.WindowState == System.Windows.WindowState.Maximized;

			FrameworkElement mainTab = MainTabControl.SelectedContent as FrameworkElement;
            if (mainTab == null)
                return;

            // Set before Done runs so that a navigation command raised while the tool finishes is
            // ignored by OnGotoTool.
            m_bIsClosing = true;
            
            ContentControl toolHost = mainTab.FindName("ToolContent") as ContentControl;
            if (toolHost != null)
            {
                BELVIVEL.Common.Commands.Done.Execute(null, toolHost);
                if (toolHost.HasContent)
                {
                    e.Cancel = true;
                    m_bIsClosing = false;
                }
            }
            
        }

		/// <summary>
		/// Leaving a main tab (the user's pick or OnGotoTool's) asks its hosted tool to finish first,
		/// as OnClosing does; when the tool stays, the tab does not change.
		/// </summary>
		void OnMainTabChanging(object sender, CurrentChangingEventArgs e)
		{
			// During CurrentChanging the view's CurrentItem is still the tab being left, so its
			// page and tool host are the ones checked.
			TabItem mainTab = MainTabControl.Items.CurrentItem as TabItem;
			FrameworkElement page = mainTab == null ? null : mainTab.Content as FrameworkElement;
			ContentControl toolHost = page == null ? null : page.FindName("ToolContent") as ContentControl;
			if (!e.IsCancelable || toolHost == null || !toolHost.HasContent)
				return;

			BELVIVEL.Common.Commands.Done.Execute(null, toolHost);
			if (toolHost.HasContent)
			{
				e.Cancel = true;
				// Selecting the old tab again keeps the TabControl on the tab whose tool did not
				// finish.
				MainTabControl.SelectedItem = mainTab;
			}
		}

		#endregion

		void OnUpgradeClick(object sender, RoutedEventArgs e)
        {
			Url.LaunchWithRefId("UPGRADE", RefId.BUNDLE_SDK_APP, 0u);
		}
    }
}

/*
 * Lets the user turn data collection and the CPU, memory and disk alerts on or off. It loads the
 * current state when the window is shown and saves it only when OK is pressed. Alert switches are
 * stored in the PCAnalyzerUI section of the storage file as 0 for never set, 1 for off and 2 for
 * on. Toggling the data collection switch at once stops or starts the
 * .QUASATORWindowsMonitorService service and changes its start type, while the ETW state through
 * PMInterop is changed only on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.ServiceProcess;
using BELVIVEL.Controls;
using Microsoft.Win32;

namespace PCAnalyzerUI.Dialogs
{
    /// <summary>
    /// Interaction logic for BasicSettingsDialog.xaml
    /// </summary>
    public partial class BasicSettingsDialog : BELVIVEL.Controls.CustomWindow
    {
        /// <summary>
        /// Set only by the recommended-settings link and read in btnOk_Click, so the default
        /// thresholds are written only if that link was clicked before OK.
        /// </summary>
        bool m_bApplyDefaults = false;

        /// <summary>
        /// Drives the adorner that LoadSettings adds: true shows the overlay over ClientArea and
        /// false collapses it.
        /// </summary>
        public static readonly DependencyProperty IsWindowDisabledProperty =
DependencyProperty.Register("IsWindowDisabled", typeof(bool), typeof(BasicSettingsDialog), new PropertyMetadata(false));

        public BasicSettingsDialog()
        {
            InitializeComponent();
            // Deferred to Loaded so that ClientArea is in the visual tree when LoadSettings asks
            // for its adorner layer.
            Loaded += new RoutedEventHandler(LoadSettings);
        }

        private void LoadSettings(object sender, EventArgs e)
        {
            // An ETW status of 0 shows the data collection switch as checked and all three alerts
            // as on, and the early return skips reading the stored alert values and adding the
            // adorner.
            if (PMInterop.pmGetETWStatus() != 0)
            {
                switchDataCollection.IsChecked = false;
            }
            else
            {
                switchDataCollection.IsChecked = true;
                switchCpu.IsChecked = true;
                switchMemory.IsChecked = true;
                switchDisk.IsChecked = true;
                return;
            }

            uint dwValue = 0;
            CPropMgrProxy proxyPropMgr = new CPropMgrProxy();
            proxyPropMgr.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);

            // A value of 0 is written back as 2, 1 leaves the switch off, and any other value
            // turns it on. For example, a stored 1 unchecks switchCpu, while 2 or 7 checks it.
            // Memory and disk follow the same rule.
            proxyPropMgr.GetDWORD("CpuAlertsEnabled", ref dwValue);
            if (dwValue == 0)
            {
                // value was never set, initialize property to "on"
                proxyPropMgr.SetDWORD("CpuAlertsEnabled", 2);
                switchCpu.IsChecked = true;
            }
            else if (dwValue == 1)
            {
                switchCpu.IsChecked = false;
            }
            else
            {
                switchCpu.IsChecked = true;
            }

            proxyPropMgr.GetDWORD("MemoryAlertsEnabled", ref dwValue);
            if (dwValue == 0)
            {
                // value was never set, initialize property to "on"
                proxyPropMgr.SetDWORD("MemoryAlertsEnabled", 2);
                switchMemory.IsChecked = true;
            }
            else if (dwValue == 1)
            {
                switchMemory.IsChecked = false;
            }
            else
            {
                switchMemory.IsChecked = true;
            }

            proxyPropMgr.GetDWORD("IoAlertsEnabled", ref dwValue);
            if (dwValue == 0)
            {
                // value was never set, initialize property to "on"
                proxyPropMgr.SetDWORD("IoAlertsEnabled", 2);
                switchDisk.IsChecked = true;
            }
            else if (dwValue == 1)
            {
                switchDisk.IsChecked = false;
            }
            else
            {
                switchDisk.IsChecked = true;
            }

            proxyPropMgr.Dispose();

            // The adorner's Visibility follows IsWindowDisabled, so linkAdvancedSettings_Click can
            // dim this window just by setting that property.
            WindowDisabledAdorner w = new WindowDisabledAdorner(ClientArea);
            Binding b = new Binding("IsWindowDisabled");
            b.Source = this;
            b.Converter = new BooleanToVisibilityConverter();
            w.SetBinding(WindowDisabledAdorner.VisibilityProperty, b);
            AdornerLayer.GetAdornerLayer(ClientArea).Add(w);
            this.Visibility = Visibility.Visible;
        }

        #region window disabled adorner
        public bool IsWindowDisabled
        {
            get { return (bool)GetValue(IsWindowDisabledProperty); }
            set { SetValue(IsWindowDisabledProperty, value); }
        }
        #endregion

        void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CPropMgrProxy proxyPropMgr = new CPropMgrProxy();
            proxyPropMgr.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);

            // Saves checked as 2 and unchecked as 1, the same values LoadSettings reads; .Value
            // requires IsChecked to be non-null.
            proxyPropMgr.SetDWORD("CpuAlertsEnabled", (uint)(switchCpu.IsChecked.Value ? 2 : 1));
            proxyPropMgr.SetDWORD("MemoryAlertsEnabled", (uint)(switchMemory.IsChecked.Value ? 2 : 1));
            proxyPropMgr.SetDWORD("IoAlertsEnabled", (uint)(switchDisk.IsChecked.Value ? 2 : 1));

            // A checked switch calls pmTurnOnETW(false) only when the status is 1, 2 or 3. An
            // unchecked switch calls pmTurnOnETW(true) only when the status is 0. Any other
            // combination makes no call.
            if (switchDataCollection.IsChecked.Value)
            {
                if (PMInterop.pmGetETWStatus() == 1 ||
                    PMInterop.pmGetETWStatus() == 2 ||
                    PMInterop.pmGetETWStatus() == 3)
                {
                    PMInterop.pmTurnOnETW(false);
                }
            }
            else
            {
                if (PMInterop.pmGetETWStatus() == 0)
                {
                    PMInterop.pmTurnOnETW(true);
                }
            }

            // Overwrites the stored thresholds and enable flags with fixed values, only after the
            // recommended-settings link was used.
            if (m_bApplyDefaults)
            {
                proxyPropMgr.SetDWORD("CpuThresholdPercent", 75);
                proxyPropMgr.SetDWORD("CpuThresholdSeconds", 10);
                proxyPropMgr.SetDWORD("PageFileThresholdPercent", 75);
                proxyPropMgr.SetDWORD("RamThresholdPercent", 75);
                proxyPropMgr.SetDWORD("PagesOutputThreshold", 256);
                proxyPropMgr.SetDWORD("ProcessMemoryPhysicalLimitThreshold", 75);
                proxyPropMgr.SetDWORD("PercentOfPageFileEnabled", 1);
                proxyPropMgr.SetDWORD("PercentOfRamEnabled", 1);
                proxyPropMgr.SetDWORD("PageFileOutputPerSecondEnabled", 1);
                proxyPropMgr.SetDWORD("PercentOfCpuEnabled", 1);
            }

            proxyPropMgr.Dispose();

            Close();
        }

        /// <summary>
        /// Acts immediately rather than on OK: it forces every alert switch on, sets the service
        /// start type to disabled and stops the service. Any failure to stop is swallowed by the
        /// empty catch.
        /// </summary>
        void switchDataCollection_Checked(object sender, RoutedEventArgs e)
        {
            switchCpu.IsChecked = true;
            switchMemory.IsChecked = true;
            switchDisk.IsChecked = true;

            EnableServiceStartup(false);

            ServiceController sc = new ServiceController(".QUASATORWindowsMonitorService");
            try
            {
                sc.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The reverse of the Checked handler: it sets the start type to automatic and then starts
        /// the service, ignoring any failure.
        /// </summary>
        void switchDataCollection_Unchecked(object sender, RoutedEventArgs e)
        {
            ServiceController sc = new ServiceController(".QUASATORWindowsMonitorService");

            EnableServiceStartup(true);
            try
            {
                sc.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changes only the UI state and the defaults flag; nothing is stored until OK.
        /// </summary>
        void linkRecommendedSettings_Click(object sender, RoutedEventArgs e)
        {
            switchDataCollection.IsChecked = false;
            switchCpu.IsChecked = false;
            switchMemory.IsChecked = false;
            switchDisk.IsChecked = false;
            m_bApplyDefaults = true;
        }

        void linkAdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            IsWindowDisabled = true;
            AdvancedSettingsDialog advSettings = new AdvancedSettingsDialog();
            advSettings.ShowDialog();
            IsWindowDisabled = false;
        }

        /// <summary>
        /// Turning an alert switch off while data collection is on also switches data collection
        /// off and keeps the sender off. Marking the event handled stops the click from going
        /// further up the tree.
        /// </summary>
        void switch_Click(object sender, RoutedEventArgs e)
        {
            if (!((LightSwitch) sender).IsChecked ?? false)
            {
                if(switchDataCollection.IsChecked.Value)
                {
                    switchDataCollection.IsChecked = false;
                    ((LightSwitch)sender).IsChecked = false;
                }
            }

            e.Handled = true;
        }

        void WizardBar_WizardButton(object sender, RoutedEventArgs e)
        {
            // Only OK and HELP are acted on, and OK reuses btnOk_Click, which saves and closes the
            // window.
            WizardButtonEventArgs buttonArgs = e as WizardButtonEventArgs;
            switch (buttonArgs.Button)
            {
                case BELVIVEL.Controls.BUTTONS.OK:
                    btnOk_Click(sender, e);
                    break;

                case BELVIVEL.Controls.BUTTONS.HELP:
                    BELVIVEL.Common.Commands.Help.Execute("621", Application.Current.MainWindow);
                    break;
            }
        }

        /// <summary>
        /// In the Windows service Start value, 2 means automatic and 4 means disabled. A missing
        /// key returns without any change, and any exception, such as lacking write access to HKLM,
        /// is swallowed.
        /// </summary>
        void EnableServiceStartup(bool bEnable)
        {
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\.QUASATORWindowsMonitorService", true);
                if (regKey == null)
                {
                    return;
                }

                if (bEnable)
                {
                    regKey.SetValue("Start", 2);
                }
                else
                {
                    regKey.SetValue("Start", 4);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * Loads and saves the CPU-usage trigger: an enable switch, a percent threshold and a duration in
 * seconds, kept as DWORD values in the PCAnalyzerUI section of the settings storage file. The
 * constructor reads the stored values into the switch and sliders, StoreSettings writes them back,
 * and clicking the switch raises OnSettingEnabled. The enable flag is stored as 1 for off and 2
 * for on, and 0 means it was never written.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PCAnalyzerUI.Classes;
using PCAnalyzerUI.Interfaces;
using PropMgrProxy;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for PercentOfCpuTriggerSettings.xaml
    /// </summary>
    public partial class PercentOfCpuTriggerSettings : UserControl, ISettingsPage
    {
        public event EventHandler<OnSettingEnabledEventArgs> OnSettingEnabled;

        public PercentOfCpuTriggerSettings()
        {
            InitializeComponent();
            LoadSettings();
        }

        void LoadSettings()
        {
            CPropMgrProxy PropMgrBag = new CPropMgrProxy();
            PropMgrBag.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);
            UInt32 Value = 0;
            PropMgrBag.GetDWORD("PercentOfCpuEnabled", ref Value);
            // A zero read means the flag is absent, so it is set to 1 (off) at once; any value
            // other than 0 or 1 counts as on.
            if (Value == 0)
            {
                PropMgrBag.SetDWORD("PercentOfCpuEnabled", 1);
                switchEnable.IsChecked = false;
            }
            else if (Value == 1)
            {
                switchEnable.IsChecked = false;
            }
            else
            {
                switchEnable.IsChecked = true;
            }
            Value = 0;
            // Both thresholds fall back to a default when the stored value is under 5. For
            // example, a stored 3 percent is shown as 75, and a stored 0 seconds is shown as 10.
            PropMgrBag.GetDWORD("CpuThresholdPercent", ref Value);
            if (Value < 5)
                Value = 75; // set the default if it's empty or below the minimum
            percentSlider.Value = Value;
            Value = 0;
            PropMgrBag.GetDWORD("CpuThresholdSeconds", ref Value);
            if (Value < 5)
                Value = 10; // set the default if it's empty or below the minimum
            secondsSlider.Value = Value;
        }

        void ISettingsPage.StoreSettings()
        {
            using (var PropMgrBag = new CPropMgrProxy())
            {
                PropMgrBag.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);
                var Value = Convert.ToUInt32(percentSlider.Value);
                PropMgrBag.SetDWORD("CpuThresholdPercent", Value);
                Value = Convert.ToUInt32(secondsSlider.Value);
                PropMgrBag.SetDWORD("CpuThresholdSeconds", Value);
                // Writes 2 or 1 and never 0, so a page that has been stored is not initialised
                // again on the next load.
                PropMgrBag.SetDWORD("PercentOfCpuEnabled", (switchEnable.IsChecked.Value ? 2u : 1u));
            }
        }
        bool ISettingsPage.IsEnabled()
        {
            // Returns true while the switch is unchecked, the same negated value that
            // switchEnable_Click sends.
            if (!switchEnable.IsChecked.Value)
                return true;
            return false;
        }
        void switchEnable_Click(object sender, RoutedEventArgs e)
        {
            // call the event handler
            if (OnSettingEnabled != null)
                OnSettingEnabled(this, new OnSettingEnabledEventArgs(!switchEnable.IsChecked.Value));
        }

        public void Dispose()
        {
        }
    }
}

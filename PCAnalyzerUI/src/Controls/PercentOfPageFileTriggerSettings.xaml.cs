/*
 * Loads and saves the page-file trigger: an enable switch and a percent threshold, held as DWORDs
 * in the PCAnalyzerUI section of the settings storage file. The constructor fills the controls
 * from storage, and StoreSettings writes them back through a proxy it disposes when done. Clicking
 * the switch raises OnSettingEnabled. The enable flag uses 1 for off, 2 for on and 0 for never
 * written.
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
    /// Interaction logic for PercentOfPageFileTriggerSettings.xaml
    /// </summary>
    public partial class PercentOfPageFileTriggerSettings : UserControl, ISettingsPage
    {
        public event EventHandler<OnSettingEnabledEventArgs> OnSettingEnabled;

        public PercentOfPageFileTriggerSettings()
        {
            InitializeComponent();
            LoadSettings();
        }

        void LoadSettings()
        {
            CPropMgrProxy PropMgrBag = new CPropMgrProxy();
            PropMgrBag.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);
            UInt32 Value = 0;
            PropMgrBag.GetDWORD("PercentOfPageFileEnabled", ref Value);
            // An unset flag (0) is stored as 1 right away and shown as off; any value above 1 is
            // shown as on.
            if (Value == 0)
            {
                PropMgrBag.SetDWORD("PercentOfPageFileEnabled", 1);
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
            PropMgrBag.GetDWORD("PageFileThresholdPercent", ref Value);
            // Unlike the CPU page there is no minimum here: only 0 falls back to 75, so a stored 3
            // is shown as 3.
            if (Value == 0)
                Value = 75; // set the default if it's empty
            percentSlider.Value = Value;
        }

        void ISettingsPage.StoreSettings()
        {
            CPropMgrProxy PropMgrBag = new CPropMgrProxy();
            PropMgrBag.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);
            // Convert.ToUInt32 rounds the slider's double to the nearest integer, so 74.6 is
            // stored as 75.
            var Value = Convert.ToUInt32(percentSlider.Value);
            PropMgrBag.SetDWORD("PageFileThresholdPercent", Value);
            PropMgrBag.SetDWORD("PercentOfPageFileEnabled", (switchEnable.IsChecked.Value ? 2u : 1u));
            PropMgrBag.Dispose();
        }
        bool ISettingsPage.IsEnabled()
        {
            return !switchEnable.IsChecked.Value;
        }
        void switchEnable_Click(object sender, RoutedEventArgs e)
        {
            if (OnSettingEnabled != null)
                OnSettingEnabled(this, new OnSettingEnabledEventArgs(!switchEnable.IsChecked.Value));
        }
    }
}

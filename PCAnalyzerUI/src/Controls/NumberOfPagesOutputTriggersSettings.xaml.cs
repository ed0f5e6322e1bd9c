/*
 * Loads and saves two settings for page-output triggers through a CPropMgrProxy store. The store
 * is opened on Globals.GetStgFileName() under the PCAnalyzerUI section and holds an on/off flag
 * and a pages-per-second threshold. The constructor reads both into a toggle switch and a slider,
 * and writes defaults back when a value reads as zero. StoreSettings writes the controls' state
 * back, saving the flag as 1 for an unchecked switch and 2 for a checked one. IsEnabled and the
 * OnSettingEnabled event both treat an unchecked switch as enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PCAnalyzerUI.Classes;
using PCAnalyzerUI.Interfaces;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for NumberOfPagesOutputTriggersSettings.xaml
    /// </summary>
    public partial class NumberOfPagesOutputTriggersSettings : UserControl, ISettingsPage
    {
        public event EventHandler<OnSettingEnabledEventArgs> OnSettingEnabled;
        public NumberOfPagesOutputTriggersSettings()
        {
            InitializeComponent();

            LoadSettings();
        }

        private void LoadSettings()
        {
            CPropMgrProxy pmp = new CPropMgrProxy();
            pmp.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1);

            // v starts at zero so that, if GetDWORD leaves it unset, it falls into the defaulting
            // branch below.
            uint v = 0;
            pmp.GetDWORD("PageFileOutputPerSecondEnabled", ref v);
            // Zero counts as never stored: 1 is written back and the switch starts unchecked. A
            // stored 1 also leaves it unchecked, and 2 or more checks it.
            if (v == 0)
            {
                pmp.SetDWORD("PageFileOutputPerSecondEnabled", 1);       // default is true
                switchEnable.IsChecked = false;
            }
            else if (v == 1)
            {
                switchEnable.IsChecked = false;
            }
            else if (v > 1)
            {
                switchEnable.IsChecked = true;
            }

            v = 0;
            pmp.GetDWORD("PagesOutputThreshold", ref v);
            if (v == 0)
            {
                v = 7000;                         // default is 7,000 pages output the pagefile per second
                pmp.SetDWORD("PagesOutputThreshold", v);
            }

            perSecondSlider.Value = v;
        }

        #region ISettingsPage Members

        void ISettingsPage.StoreSettings()
        {
            CPropMgrProxy pmp = new CPropMgrProxy();
            string f = Globals.GetStgFileName();
            pmp.OpenEx(f, "PCAnalyzerUI", 1);

            // Convert.ToUInt32 rounds the slider's double to the nearest whole number, so 7000.6
            // is stored as 7001.
            uint v = Convert.ToUInt32(perSecondSlider.Value);
            pmp.SetDWORD("PagesOutputThreshold", v);

            pmp.SetDWORD("PageFileOutputPerSecondEnabled", switchEnable.IsChecked.Value == false ? 1u : 2u);

            pmp.Dispose();
        }

        bool ISettingsPage.IsEnabled()
        {
            return !switchEnable.IsChecked.Value;
        }

        #endregion

        private void switchEnable_Click(object sender, RoutedEventArgs e)
        {
            // The event argument is true when the switch has just been turned off, the same
            // reading IsEnabled uses.
            if (OnSettingEnabled != null)
            {
                OnSettingEnabled(this, new OnSettingEnabledEventArgs(switchEnable.IsChecked.Value == false));
            }
        }
    }
}

/*
 * Shows the physical-memory-limit trigger settings as an on/off switch and a percentage slider,
 * each time through a fresh CPropMgrProxy opened on Globals.GetStgFileName(). The constructor
 * loads the stored values into the controls, and StoreSettings, reached through ISettingsPage,
 * writes them back. The enabled flag is stored as a DWORD in which 1 means off and 2 means on, so
 * a 0 marks a value that was never stored. Clicking the switch raises OnSettingEnabled for any
 * subscriber.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using PCAnalyzerUI.Interfaces;
using PCAnalyzerEngine;
using PCAnalyzerUI.Classes;

namespace PCAnalyzerUI.Controls
{
    public partial class ProcessPhysicalMemoryLimitTriggerSettings : UserControl, ISettingsPage
    {
        // event when the setting is switched on or off
        public event EventHandler<OnSettingEnabledEventArgs> OnSettingEnabled;

        //
        // constructor
        //
        public ProcessPhysicalMemoryLimitTriggerSettings()
        {
            InitializeComponent();
            LoadSettings();
        }

        private void LoadSettings()
        {
            CPropMgrProxy pProxy = new CPropMgrProxy();

            pProxy.OpenEx( Globals.GetStgFileName(), "PCAnalyzerUI", 1);

            uint uEnabled = 0;
            pProxy.GetDWORD( "ProcessPhysicalLimitEnabled", ref uEnabled);
            // A stored 0 means the flag was never written, so 1 is saved and the next load finds
            // an explicit off value.
            if( uEnabled == 0)
            {
                pProxy.SetDWORD( "ProcessPhysicalLimitEnabled", 1);
                this.switchEnable.IsChecked = false;
            }
            else
            {
                // A stored 1 shows the switch off; any other nonzero value, such as the 2 that
                // StoreSettings writes for on, shows it on.
                if( uEnabled == 1)
                {
                    this.switchEnable.IsChecked = false;
                }
                else
                {
                    this.switchEnable.IsChecked = true;
                }
            }

            uEnabled = 0;
           pProxy.GetDWORD( "ProcessMemoryPhysicalLimitThreshold", ref uEnabled);
           // A missing or zero threshold falls back to 75, so the slider starts at 75.
           if( uEnabled == 0)
           {
               uEnabled = 75;
           }
           this.percentSlider.Value = Convert.ToDouble( uEnabled);
        }

        //
        // store settings
        //
        void ISettingsPage.StoreSettings()
        {
            CPropMgrProxy pProxy = new CPropMgrProxy();
            pProxy.OpenEx( Globals.GetStgFileName(), "PCAnalyzerUI", 1);
            // A checked switch is written as 2 and an unchecked one as 1, matching the decoding in
            // LoadSettings.
            pProxy.SetDWORD( "ProcessPhysicalLimitEnabled", this.switchEnable.IsChecked.Value == true ? 2U : 1U);
            // Convert.ToUInt32 rounds the slider's double to the nearest whole number, with halves
            // going to the even neighbour, so 74.5 is stored as 74.
            pProxy.SetDWORD( "ProcessMemoryPhysicalLimitThreshold", Convert.ToUInt32( this.percentSlider.Value));
            
            pProxy.Dispose();
        }

        //
        // indicates whether the monitoring is enabled
        //
        bool ISettingsPage.IsEnabled()
        {
            if( this.switchEnable.IsChecked.Value == false)
            {
                return true;
            }
            return false;
        }

        private void switchEnable_Click( object sender, RoutedEventArgs e)
        {
            if( OnSettingEnabled != null)
            {
                OnSettingEnabled( this, new OnSettingEnabledEventArgs( this.switchEnable.IsChecked.Value == true ? false : true));
            }
        }
    }
}

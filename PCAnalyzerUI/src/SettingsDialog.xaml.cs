/*
 * Lets the user turn ETW data collection on or off and edit eight threshold values kept in the
 * program's property storage. The constructor reads the ETW status and stored values into the
 * controls, putting defaults in place of zero or too-low values. The collection checkbox handlers
 * act on ETW at once, but only after Window_Loaded sets m_bInitialized. Button_Click applies the
 * ETW choice again, writes every slider back, restarts the engine when collection is enabled, and
 * closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PropMgrProxy;

namespace PCAnalyzerUI
{
	/// <summary>
	/// Interaction logic for SettingsDialog.xaml
	/// </summary>
	public partial class SettingsDialog : Window
	{
		/// <summary>
		/// Setting IsChecked in the constructor raises checkboxCollectData_Checked; this flag,
		/// still false then, makes the handler return so opening the dialog does not call
		/// pmTurnOnETW.
		/// </summary>
		private bool m_bInitialized = false;
        private bool m_bDataCollectionEnabled = false;

		public SettingsDialog()
		{
			this.InitializeComponent();

            // The checkbox starts checked only for status 3, while Button_Click treats 1, 2 and 3
            // alike when turning ETW off.
            if ((PMInterop.pmGetETWStatus() != 0) &&
                (PMInterop.pmGetETWStatus() == 3))
            {
                this.checkboxCollectData.IsChecked = true;
                m_bDataCollectionEnabled = true;
            }

            // Get the state of some things
            String strStgFile = Globals.GetStgFileName();
            CPropMgrProxy cpmp = new CPropMgrProxy();
            cpmp.OpenEx(strStgFile, "PCAnalyzerUI", 1);

            uint sValue = 0;

            // CPU percent below 5, including 0, becomes 70 and CPU seconds below 5 becomes 5; the
            // other six keys replace only 0, each with 75. sValue is reset before each read, so a
            // key that leaves it untouched gets its default rather than the previous key's value.
            cpmp.GetDWORD("CpuThresholdPercent", ref sValue);
            if (sValue < 5)
            {
                sValue = 70;
            }

            this.CpuPercentSlider.Value = sValue;

            sValue = 0;
            cpmp.GetDWORD("CpuThresholdSeconds", ref sValue);
            if (sValue < 5)
            {
                sValue = 5;
            }
            this.CpuSecondsSlider.Value = sValue;

            sValue = 0;
            cpmp.GetDWORD("PageFileThresholdPercent", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.PageFilePercentSlider.Value = sValue;


            sValue = 0;
            cpmp.GetDWORD("RamThresholdPercent", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.RamTriggerPercentSlider.Value = sValue;

            sValue = 0;
            cpmp.GetDWORD("PagesOutputThreshold", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.PagesOutputPerSecSlider.Value = sValue;

            sValue = 0;
            cpmp.GetDWORD("PhysicalMemLimitThreshold", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.PhysicalMemLimitSlider.Value = sValue;


            sValue = 0;
            cpmp.GetDWORD("DiskReadThreshold", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.IoReadPercentSlider.Value = sValue;

            sValue = 0;
            cpmp.GetDWORD("DiskWriteThreshold", ref sValue);
            if (sValue == 0)
            {
                sValue = 75;
            }
            this.IoWritePercentSlider.Value = sValue;

            cpmp.Dispose();
		}

		private void OnChangeTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
		}

		private void checkboxCollectData_Checked(object sender, RoutedEventArgs e)
		{
            if (m_bInitialized == false)
            {
                return;
            }

            this.m_bDataCollectionEnabled = true;

			// Turns ETW on only from status 0; statuses 1, 2 and 3 are left as they are.
			if (PMInterop.pmGetETWStatus() == 0)
			{
                PMInterop.pmTurnOnETW(true); 
			}
		}

		private void checkboxShowOkRequired_Checked(object sender, RoutedEventArgs e)
		{
			String strStgFile = Globals.GetStgFileName();
			CPropMgrProxy cpmp = new CPropMgrProxy();
			cpmp.OpenEx(strStgFile, "PCAnalyzerUI", 0);

			cpmp.Dispose();
		}

		private void CpuPercentSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
		}

		private void CpuSecondsSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
		}

		private void OnClose(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void checkboxCollectData_Unchecked(object sender, RoutedEventArgs e)
		{
            if (m_bInitialized == false)
            {
                return;
            }

			this.m_bDataCollectionEnabled = false;

            // Any non-zero status is turned off at once.
            if (PMInterop.pmGetETWStatus()!= 0)
			{
                PMInterop.pmTurnOnETW(false);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.Cursor = Cursors.Wait;

			// Applies m_bDataCollectionEnabled to ETW again, in case the status changed after the
			// box was toggled.
			if (!this.m_bDataCollectionEnabled)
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
				// if not turn on ETW
                if (PMInterop.pmGetETWStatus() == 0)
				{
                    PMInterop.pmTurnOnETW(true);
				}
			}

			// Save the state of some things
			String strStgFile = Globals.GetStgFileName();
			CPropMgrProxy cpmp = new CPropMgrProxy();
			string strProductName = WPFData.ProgramData.Current.ProductName;
            cpmp.OpenEx(strStgFile, "PCAnalyzerUI", 1);

            // Convert.ToUInt32 rounds to the nearest integer with ties to even, so 70.5 is saved
            // as 70 and 71.5 as 72.
            uint uValue = Convert.ToUInt32(this.CpuPercentSlider.Value);
            cpmp.SetDWORD("CpuThresholdPercent", uValue);

            uValue = Convert.ToUInt32(this.CpuSecondsSlider.Value);
            cpmp.SetDWORD("CpuThresholdSeconds", uValue);

            uValue = Convert.ToUInt32(this.PageFilePercentSlider.Value);
            cpmp.SetDWORD("PageFileThresholdPercent", uValue);

            uValue = Convert.ToUInt32(this.RamTriggerPercentSlider.Value);
            cpmp.SetDWORD("RamThresholdPercent", uValue);

            uValue = Convert.ToUInt32(this.PagesOutputPerSecSlider.Value);
            cpmp.SetDWORD("PagesOutputThreshold", uValue);

            uValue = Convert.ToUInt32(this.PhysicalMemLimitSlider.Value);
            cpmp.SetDWORD("PhysicalMemLimitThreshold", uValue);

            uValue = Convert.ToUInt32(this.IoReadPercentSlider.Value);
            cpmp.SetDWORD("DiskReadThreshold", uValue);

            uValue = Convert.ToUInt32(this.IoWritePercentSlider.Value);
            cpmp.SetDWORD("DiskWriteThreshold", uValue);

            cpmp.Dispose();

            // Send message to restart engine
            if (m_bDataCollectionEnabled == true)
            {
                Globals.RestartAVQWinMonEngine();
            }

			Application.Current.MainWindow.Cursor = Cursors.Arrow;

			this.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			m_bInitialized = true;
		}

	}
}

/*
 * Panel that shows the installed threat-definition version and date. UpdateData asks AntiVirusInfo
 * for both values, once in the constructor and then every three seconds through a timer that is
 * set up in OnInitialized, started on Loaded and stopped on Unloaded. Each value is passed through
 * a resource format string before it is stored and announced through PropertyChanged. If the query
 * fails, both show the unknown text.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Security.Principal;

using BELVIVEL;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using WPFData;

namespace MainUI
{
	/// <summary>
	/// Interaction logic for SecurityInfo.xaml
	/// </summary>
	public partial class SecurityInfo : UserControl, INotifyPropertyChanged
	{
        private DispatcherTimer m_oPeriodic_DispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// These hold the formatted display text that the setters below produce, not the raw
        /// values.
        /// </summary>
        public string m_DefsVersion_String;
        public string m_DefsDateTimeDisplay_String;

		public SecurityInfo()
		{
			this.InitializeComponent();
			// The first update runs here, so the text is filled in before the timer first ticks.
			UpdateData();
		}

        #region Event Notification
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String PropertyName_string)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(PropertyName_string));
            }
        }
        #endregion

        public string mProp_DefsVersion_String
        {
            get
            {
                return m_DefsVersion_String;
            }
            private set
            {
                if (String.Equals(m_DefsVersion_String, value))
                {
                    return;
                }

                // The incoming value goes into the {0} slot of the version resource string, and
                // that formatted text is what gets stored.
                m_DefsVersion_String = String.Format(Global.LoadString("IDS_THREAT_DEF_STATUS_VERSION"), value);
                NotifyPropertyChanged("mProp_DefsVersion_String");
            }
        }

        public string mProp_DefsDateTimeDisplay_String
        {
            get
            {
                return m_DefsDateTimeDisplay_String;
            }
            private set
            {
                if (String.Equals(m_DefsDateTimeDisplay_String, value))
                {
                    return;
                }

                // The raw date text is formatted with the date resource string in the same way as
                // the version.
                m_DefsDateTimeDisplay_String = String.Format(Global.LoadString("IDS_THREAT_DEF_STATUS_DATE"), value);
                NotifyPropertyChanged("mProp_DefsDateTimeDisplay_String");
            }
        }

        private void OnInitialized(object sender, EventArgs e)
        {
            //Set up Dispatch-Timer
            m_oPeriodic_DispatcherTimer.Tick += new EventHandler(OnPeriodicTimer);
            // Three seconds between checks; the timer only runs between Loaded and Unloaded.
            m_oPeriodic_DispatcherTimer.Interval = TimeSpan.FromSeconds(3);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_oPeriodic_DispatcherTimer.Start();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            m_oPeriodic_DispatcherTimer.Stop();
        }

        private void OnPeriodicTimer(object sender, EventArgs e)
        {
            UpdateData();
        }

        private void UpdateData()
        {
            bool bSuccess_bool;
            String DefsVersion_String;
            String DefsDateTimeDisplay_String;

            // Both out values are used only when the call reports success.
            bSuccess_bool = AntiVirusInfo.WhatThreatDefVersionIsInstalled(out DefsVersion_String, out DefsDateTimeDisplay_String);
            if (bSuccess_bool)
            {
                mProp_DefsVersion_String = DefsVersion_String;
                mProp_DefsDateTimeDisplay_String = DefsDateTimeDisplay_String;
            }
            else
            {
                // The chained assignment gives both properties the unknown string, and each setter
                // then formats it with its own resource string.
                mProp_DefsVersion_String = mProp_DefsDateTimeDisplay_String = Global.LoadString("IDS_UNKNOWN");
            }
        }
	}
}

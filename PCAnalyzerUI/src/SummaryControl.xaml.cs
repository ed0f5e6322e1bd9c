/*
 * Fills a summary panel for one of three monitoring states. Startup and shutdown read a session
 * record through PMInterop and format its totals once; the active state loads the current process
 * list from the database, sums it into CPU, disk and memory figures, and refreshes every second
 * from a timer. State changes and refreshes raise PropertyChanged so bindings to the header and
 * count properties update.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Threading;
using BELVIVEL.Common;
using ProcessDBDataLayer.DatabaseSQLite;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Shows a summary of the startup, shutdown or currently active monitoring session.
    /// </summary>
    public partial class SummaryControl : UserControl, INotifyPropertyChanged
    {
        private PM_STATE m_ControlState;
        private MonitoredProcess[] m_ActiveProcesses = new MonitoredProcess[0];
        /// <summary>
        /// Filled in place by pmInitSessionData and read by ShowSessionSummary and ItemsCollected
        /// for startup and shutdown.
        /// </summary>
        private PMSESSIONINFO g_sSessionInfo = default(PMSESSIONINFO);

        public event PropertyChangedEventHandler PropertyChanged;

        public SummaryControl()
        {
            InitializeComponent();
        }

        private void NotifyPropertyChanged(string i_strPropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        public void InitializeView(PM_STATE i_eState)
        {
            m_ControlState = i_eState;
            // Both headers depend on m_ControlState, so they are re-announced right after it
            // changes.
            NotifyPropertyChanged("ControlHeader");
            NotifyPropertyChanged("ControlStatusHeader");

            if (i_eState == PM_STATE.PM_STARTUP)
            {
                PMInterop.pmInitSessionData(0u, ref g_sSessionInfo);
                ShowSessionSummary("IDS_STARTED_MSG", "IDS_STARTED_LOWER");
                chartUsage.InitializeView(PM_STATE.PM_STARTUP);
                return;
            }

            if (i_eState == PM_STATE.PM_SHUTDOWN)
            {
                // Set before the call so the struct handed over by reference already carries the
                // shutdown flag.
                g_sSessionInfo.bIsShutdown = true;
                PMInterop.pmInitSessionData(0u, ref g_sSessionInfo);
                ShowSessionSummary("IDS_SHUTDOWN_MSG", "IDS_STOPPED_LOWER");
                chartUsage.InitializeView(PM_STATE.PM_SHUTDOWN);
                return;
            }

            if (i_eState == PM_STATE.PM_ACTIVE)
            {
                try
                {
                    m_ActiveProcesses = DBDataManager.Instance().GetCurrentProcesses().ToArray();
                    sessionSummary.Text = FormatActiveSummary();
                    chartUsage.InitializeView(PM_STATE.PM_ACTIVE);

                    Timer updateTimer = new Timer();
                    updateTimer.Elapsed += OnUpdateTimer;
                    updateTimer.Interval = 1000d;
                    updateTimer.Enabled = true;
                }
                catch (Exception)
                {
                }
            }
        }

        private void ShowSessionSummary(string messageKey, string stateKey)
        {
            // Values are formatted positionally: message text, record count, state text, total CPU
            // scaled down by 1000 via MulDiv (5000 becomes 5), total disk, and total memory
            // divided by 1048576, so 3145728 becomes 3 with integer truncation.
            sessionSummary.Text = string.Format(Globals.GetString("IDS_ANALYSIS_INFO"),
                Globals.GetString(messageKey),
                g_sSessionInfo.dwRecordCount,
                Globals.GetString(stateKey),
                WinAPI.MulDiv((int)g_sSessionInfo.dwTotalCPU, 1, 1000),
                g_sSessionInfo.dwTotalDisk,
                g_sSessionInfo.dwTotalMem / 1048576u);

            // dwStart is taken as seconds since 1970-01-01 UTC, so 86400 gives 1970-01-02 00:00
            // UTC, before conversion to local time and short date-time format.
            DateTime sessionStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(g_sSessionInfo.dwStart);
            dateTime.Text = Globals.LocalTime(sessionStart).ToString("g");
        }

        private string FormatActiveSummary()
        {
            return string.Format(Globals.GetString("IDS_ACTIVE_INFO"),
                ItemsCollected,
                ActiveCpuUsage,
                ActiveDiskUsage,
                ActiveRamUsage / 1048576L);
        }

        private void OnUpdateTimer(object sender, ElapsedEventArgs e)
        {
            Timer timer = sender as Timer;
            // Stopped during the refresh and restarted after, so a slow database read cannot let
            // ticks overlap.
            timer.Stop();

            if (IsVisible && m_ControlState == PM_STATE.PM_ACTIVE)
            {
                // A System.Timers.Timer fires on a pool thread, so the UI work is marshalled
                // synchronously through the Dispatcher.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    m_ActiveProcesses = DBDataManager.Instance().GetCurrentProcesses().ToArray();
                    sessionSummary.Text = FormatActiveSummary();
                    dateTime.Text = DateTime.Now.ToString("G");
                    NotifyPropertyChanged("ItemsCollected");
                }));
            }

            timer.Start();
        }

        public uint ItemsCollected
        {
            get
            {
                // Startup and shutdown count stored records; any other state counts the current
                // process list.
                if (m_ControlState == PM_STATE.PM_STARTUP || m_ControlState == PM_STATE.PM_SHUTDOWN)
                {
                    return g_sSessionInfo.dwRecordCount;
                }
                return (uint)m_ActiveProcesses.Length;
            }
        }

        public string ControlStatusHeader
        {
            get
            {
                if (m_ControlState == PM_STATE.PM_STARTUP)
                {
                    return Globals.GetString("IDS_STARTED");
                }
                if (m_ControlState == PM_STATE.PM_SHUTDOWN)
                {
                    return Globals.GetString("IDS_STOPPED");
                }
                // Any state other than startup or shutdown falls through to the active header.
                return Globals.GetString("IDS_ACTIVE_HEADER");
            }
        }

        public string ControlHeader
        {
            get
            {
                if (m_ControlState == PM_STATE.PM_STARTUP)
                {
                    return Globals.GetString("IDS_STARTUP");
                }
                if (m_ControlState == PM_STATE.PM_SHUTDOWN)
                {
                    return Globals.GetString("IDS_SHUTDOWN");
                }
                return Globals.GetString("IDS_ACTIVE");
            }
        }

        public int ActiveProcCount
        {
            get { return m_ActiveProcesses.Length; }
        }

        public long? ActiveCpuUsage
        {
            get
            {
                // Sums kernel-mode time only and divides by 10^9 with truncation, so 2,500,000,000
                // gives 2; the total is nullable, so a null term, if the member allows one, makes
                // the result null.
                long? total = 0L;
                foreach (MonitoredProcess process in m_ActiveProcesses)
                {
                    total = total + process.KernelModeTime;
                }
                return total / 1000000000L;
            }
        }

        public long? ActiveRamUsage
        {
            get
            {
                long? total = 0L;
                foreach (MonitoredProcess process in m_ActiveProcesses)
                {
                    // Raw sum of working sets; FormatActiveSummary divides it by 1048576 for
                    // display.
                    total = total + process.WorkingSetSize;
                }
                return total;
            }
        }

        public long? ActiveDiskUsage
        {
            get
            {
                long? total = 0L;
                foreach (MonitoredProcess process in m_ActiveProcesses)
                {
                    // Read and write operation counts are added together into one disk figure.
                    total = total + process.ReadOperationCount;
                    total = total + process.WriteOperationCount;
                }
                return total;
            }
        }
    }
}

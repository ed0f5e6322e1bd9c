/*
 * Shows a grid of running processes and a usage chart for the selected one, refreshed about once a
 * second. The constructor queues dispatcher work that fills the grid and starts a background
 * thread running UpdateTimer. On each pass that thread calls SynchDataSource to add new processes
 * and retire ended ones, reads the metric chosen by m_SortType for every row from
 * ProcessPerformanceCounters, and feeds the selected row's value to ChartUsage and, while it is
 * open, the popout chart. Collection and control changes go to the UI thread through
 * Dispatcher.Invoke, while m_SelectedItem, m_SortType and m_SessionItems are read from both
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PCAnalyzerEngine.Classes;
using System.ComponentModel;
using System.Threading;
using System.Collections.ObjectModel;
using Visifire.Charts;
using ProcessDBDataLayer;
using PCAnalyzerUI.Types;
using PropMgrProxy;
using ProcessDBDataLayer.DatabaseSQLite;
using System.Xml.Linq;
using PCAnalyzerUI.Dialogs;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for ActiveAnalysisControl.xaml
    /// </summary>
    public partial class ActiveAnalysisControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Parameterless callback type that Dispatch wraps in an Action to run chart and grid work
        /// on the UI thread.
        /// </summary>
        private delegate void DispatchDelegate();

        public event PropertyChangedEventHandler PropertyChanged;

        bool m_bInitialized = false;
        /// <summary>
        /// The worker running UpdateTimer, created by the constructor or by InitializeTimer; the
        /// finalizer sets m_bStopThread and then joins it.
        /// </summary>
        private Thread m_UpdateThread;
        /// <summary>
        /// Polled once at the top of every UpdateTimer loop; it is volatile and is also written and
        /// read under m_SyncRoot.
        /// </summary>
        private volatile bool m_bStopThread;
        /// <summary>
        /// Non-null only while ChartUsage_MouseDoubleClick has a popout dialog open; the update
        /// passes check it before adding points.
        /// </summary>
        private PopoutChart m_PopoutChart = null;
        /// <summary>
        /// Set by a click on the CPU, MEM or DIO sort header and cleared by any other header; while
        /// set, every update pass re-sorts the grid on the current metric.
        /// </summary>
        bool m_bAutoSort = false;
        /// <summary>
        /// Rows bound to the grid through GridDataSource. Rows are added and removed only inside
        /// Dispatcher.Invoke, so the ObservableCollection is changed on the UI thread even though
        /// the update thread enumerates it.
        /// </summary>
        ObservableCollection<SessionItem> m_SessionItems = new ObservableCollection<SessionItem>();
        /// <summary>
        /// Toggled by each metric header click and reset to Ascending whenever the sort type
        /// changes, so the first header click after a change sorts descending.
        /// </summary>
        ListSortDirection m_SortDirection = ListSortDirection.Ascending;
        /// <summary>
        /// Metric the update thread reads and charts; ComboBoxSortType_SelectionChanged sets it by
        /// casting the combo box index to this enum.
        /// </summary>
        private SORT_VALUE_TYPE m_SortType = SORT_VALUE_TYPE.SVT_CPU;
        /// <summary>
        /// Lock that pairs the finalizer's write of m_bStopThread with the update thread's read of
        /// it.
        /// </summary>
        private object m_SyncRoot = new object();
        bool m_bDataGridScrolling = false;
        /// <summary>
        /// Row whose values are charted; it stays null until the grid reports a selection, and
        /// UpdateTimer skips charting while it is null.
        /// </summary>
        SessionItem m_SelectedItem = null;

        public ActiveAnalysisControl()
        {
            InitializeComponent();
            this.ComboBoxSortType.SelectedIndex = 0;

            // Background priority lets the control finish loading before the grid is filled and
            // the thread starts.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
               (Action)(() =>
               {
                   // This runs on the UI thread, and the Invoke calls inside SynchDataSource
                   // complete before it returns, so the grid holds its first rows before the
                   // update thread begins sampling.
                   SynchDataSource();
                   ActiveProcessDataGrid.SortSelectionChanged += OnDataGridSortSelectionChanged; ;
                   
                    // Kick off update thread
                   m_UpdateThread = new Thread(new ThreadStart(UpdateTimer));
                   // IsBackground lets the process exit without joining this thread; it also runs
                   // at Highest priority.
                   m_UpdateThread.IsBackground = true;
                   m_UpdateThread.Name = "ActiveAnalysisUpdateThread";
                   m_UpdateThread.Priority = ThreadPriority.Highest;
                   m_UpdateThread.Start();
               }
            ));

        }

        /// <summary>
        /// Stops the update loop: the flag is seen only at the start of a pass, so Join can wait
        /// for a full pass plus its sleep, up to about a second or more.
        /// </summary>
        ~ActiveAnalysisControl()
        {
            if (m_UpdateThread != null)
            {
                lock (m_SyncRoot)
                {
                    m_bStopThread = true;
                }
                m_UpdateThread.Join();
            }
        }

        /// <summary>
        /// Raises PropertyChanged for this control; the update thread calls it only from delegates
        /// passed to Dispatch.
        /// </summary>
        private void NotifyPropertyChanged(String i_strPropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        /// <summary>
        /// Reconfigures the grid column header, the chart axis and the chart mode for the chosen
        /// metric, then clears both series, because the points already plotted belong to the
        /// previous metric.
        /// </summary>
        private void ComboBoxSortType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            int selvalue = cb.SelectedIndex;

            switch (selvalue)
            {
                case (int)SORT_VALUE_TYPE.SVT_CPU:
                    {
                        // Column 3's header gets the same short strings, CPU, MEM and DIO, that
                        // OnDataGridSortSelectionChanged tests for.
                        ActiveProcessDataGrid.ProcessGrid.Columns.ElementAt(3).Header = "CPU";
                        ChartUsage.chartMain.AxesY[0].AxisMaximum = 100;
                        ChartUsage.chartMain.AxesY[0].Interval = 10;
                        ChartUsage.dataSeriesA.RenderAs = RenderAs.Area;
                        m_SortType = SORT_VALUE_TYPE.SVT_CPU;
                        ChartHeader.Text = Globals.GetString("IDS_CPU_USAGE");
                        break;
                    }
                case (int)SORT_VALUE_TYPE.SVT_MEMORY:
                    {
                        ActiveProcessDataGrid.ProcessGrid.Columns.ElementAt(3).Header = "MEM";
                        ChartUsage.chartMain.AxesY[0].AxisMaximum = 100;
                        ChartUsage.chartMain.AxesY[0].Interval = 10;
                        ChartUsage.dataSeriesA.RenderAs = RenderAs.Area;
                        m_SortType = SORT_VALUE_TYPE.SVT_MEMORY;
                        ChartHeader.Text = Globals.GetString("IDS_MEMORY_USAGE");
                        break;
                    }
                case (int)SORT_VALUE_TYPE.SVT_DISK:
                    {
                        ActiveProcessDataGrid.ProcessGrid.Columns.ElementAt(3).Header = "DIO";
                        // Disk mode uses an axis from 0 to 1024 in steps of 102, about ten
                        // gridlines, and leaves the series RenderAs as it was.
                        ChartUsage.chartMain.AxesY[0].AxisMaximum = 1024;
                        ChartUsage.chartMain.AxesY[0].StartFromZero = false;
                        ChartUsage.chartMain.AxesY[0].Interval = 102;
                        m_SortType = SORT_VALUE_TYPE.SVT_DISK;
                        ChartHeader.Text = Globals.GetString("IDS_DISKIO_BYTES_SEC");
                        break;
                    }
            }

            // The popout chart, if open, is switched to the same mode so that later points land in
            // a matching chart.
            if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
            {
                if (m_PopoutChart != null)
                    m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.CPU;
                ChartUsage.ChartMode = ChartDisplayMode.CPU;
            }
            else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
            {
                if (m_PopoutChart != null)
                    m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.MEM;
                ChartUsage.ChartMode = ChartDisplayMode.MEM;
            }
            else
            {
                if (m_PopoutChart != null)
                    m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.DIO;
                ChartUsage.ChartMode = ChartDisplayMode.DIO;
            }
            
            // Clean datasource and repaint
            ChartUsage.dataSeriesA.DataPoints.Clear();
            ChartUsage.dataSeriesB.DataPoints.Clear();

            // Every existing row takes the new sort type, and percent display is switched back on.
            foreach (SessionItem item in m_SessionItems)
            {
                item.SortType = m_SortType;
                item.UsePercentDisplay = true;
            }
            NotifyPropertyChanged("DisplayValue");

            // The grid is re-sorted ascending on DisplayValue, and the toggle state is reset to
            // match.
            m_SortDirection = ListSortDirection.Ascending;
            ActiveProcessDataGrid.SortGrid("DisplayValue", ListSortDirection.Ascending);
        }

        /// <summary>
        /// Runs in two passes. The first adds a row for each active process whose pid matches no
        /// row. The second checks each row's pid with Process.GetProcessById and retires ended ones
        /// over two steps. It is called from the UI thread at start-up and from the update thread
        /// on every pass, and bFound is reused by both loops and reset after each use.
        /// </summary>
        private void SynchDataSource()
        {
            List<MonitoredProcess> list = ProcessPerformanceCounters.Instance().ActiveProcesses;
            bool bFound = false;
            // Each loop walks a ToArray copy of the engine's list rather than the list itself.
            foreach (MonitoredProcess p in list.ToArray())
            {
                // Go through child items and pursue matching pid
                foreach (SessionItem item in m_SessionItems)
                {
                    // A process with a null ProcessId never matches, so it is handed to
                    // CreateSessionItem on every pass.
                    if ((item.Pid == p.ProcessId) &&
                        (p.ProcessId != null))
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound == false)
                {
                    SessionItem s = CreateSessionItem(p);
                    // The add is marshalled because the grid is bound to this collection; Invoke
                    // blocks this thread until the row is in.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                   {
					   m_SessionItems.Add(s);
					   // Selected through the DataGrid once the item is in it: its SelectionChanged sets
					   // m_SelectedItem and the chart before the update thread's first pass reads them.
					   if(m_SessionItems.Count == 2)
					   {
						   // Only the second row added becomes the selection; with a single
						   // process nothing is selected automatically, and m_SelectedItem stays
						   // null.
						   ActiveProcessDataGrid.ProcessGrid.SelectedItem = s;
					   }
				   }));
                }
                else
                    bFound = false;

            }

            for (int i = 0; i < m_SessionItems.Count; i++)
            {
                // Rows are read by index from the live collection, because removals are done on
                // the UI thread through Invoke.
                SessionItem s = m_SessionItems[i];

                // Go through active processes and pursue terminated pids
                foreach (MonitoredProcess p in list.ToArray())
                {
                    if (p.ProcessId == p.ProcessId)
                    {
                        bFound = true;
                        break;
                    }
                }

                if (bFound)
                {
                    try
                    {
                        // GetProcessById throws ArgumentException when no process has this pid;
                        // that exception is the only exit signal used here, and its result is
                        // discarded.
                        Process.GetProcessById((int)s.Pid);
                    }
                    catch (ArgumentException)
                    {
                        // Process is terminated, remove from set after 60 seconds
                        if (s.HasExited == false)
                        {
                            // The first miss only flags the row and stamps the time. For example,
                            // a row flagged at time T is removed on the first pass after T plus 60
                            // seconds, so an ended process stays visible for about a minute.
                            s.HasExited = true;
                            s.TerminationDate = DateTime.Now;
                        }
                        else if (DateTime.Now > s.TerminationDate.AddSeconds(60))
                        {
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                           {
                               m_SessionItems.Remove(s);
                           }));
                        }
                    }

                    bFound = false;
                }

            }

        }

        /// <summary>
        /// Source the grid binds to; it raises no change of its own, and UpdateTimer raises a
        /// GridDataSource notification after each pass.
        /// </summary>
        public ObservableCollection<SessionItem> GridDataSource
        {
            get
            {
                return m_SessionItems;
            }
        }

        /// <summary>
        /// Builds a PMSESSIONRECORD from the engine's snapshot of one process, picks descriptive
        /// XML for it, and wraps both in a new SessionItem showing percentages.
        /// </summary>
        private SessionItem CreateSessionItem(MonitoredProcess p)
        {
            PMSESSIONRECORD r = new PMSESSIONRECORD();

            // The value is divided by 1,000,000 and truncated toward zero by integer division, so
            // 25,000,000 becomes 25; Convert.ToUInt32 throws if the quotient falls outside the
            // uint range.
            r.dwCPUValue = Convert.ToUInt32(p.KernelModeTime / 1000000);
            // Both counts are cast to uint, and the sum wraps instead of throwing, because the
            // default context is unchecked.
            r.dwDiskIOValue = (uint)p.ReadOperationCount + (uint)p.WriteOperationCount;
            // The record holds a DWORD, so a working set above uint.MaxValue is stored as
            // uint.MaxValue.
            r.dwMemoryValue = (uint)Math.Min(p.WorkingSetSize.GetValueOrDefault(), uint.MaxValue);
            r.dwPid = Convert.ToUInt32(p.ProcessId);
            r.strPath = p.ExecutablePath;
            // Split on single spaces; element 0 is dropped when the lookup key is built below.
            string[] Arguments = p.CommandLine.Split(' ');
            
            r.strProcessName = p.Name;

            // CreationDate.Value throws if the date is null. The reference DateTime has an
            // unspecified kind, which ToLocalTime treats as UTC and shifts to local time before
            // the subtraction; the result is stored as whole seconds.
            TimeSpan t = p.CreationDate.Value.Subtract(new System.DateTime(1970, 1, 1, 1, 0, 0).ToLocalTime());
            r.dwStartTime = Convert.ToUInt32(t.TotalSeconds);

            // The key is Name followed by arguments 1 onward, so the first command-line token is
            // replaced by Name. For example, Name "a.exe" and command line "a.exe -x -y" give
            // "a.exe -x -y".
            string cmd = p.Name;
            for (int i = 1; i < Arguments.Length; i++)
                cmd += (" " + Arguments[i]);

            // The lookup tries the full command key, then Name alone. If both fail, it uses a
            // placeholder whose five fields all hold the localized unknown text.
            XElement info = ExternalSoftwareInformation.Instance.SoftwareInformation(cmd);
            if (info == null)
                info = ExternalSoftwareInformation.Instance.SoftwareInformation(p.Name);
            if (info == null)
            {
                string unknown = Globals.GetString("IDS_UNKNOWN");
                info = new XElement("info");
                info.Add(new XElement("name", unknown));
                info.Add(new XElement("status", unknown));
                info.Add(new XElement("command", unknown));
                info.Add(new XElement("description", unknown));
                info.Add(new XElement("source", unknown));
            }
            SessionItem s = new SessionItem(r, info);

            // A missing CPU reading starts the row at 0 percent.
            if (p.CPUPercent.HasValue)
				s.PercentCPUUsage = p.CPUPercent.Value;
            else
                s.PercentCPUUsage = 0;

            s.UsePercentDisplay = true;

            return s;
        }

        /// <summary>
        /// The first sort on load is by display name; a later change of sort type re-sorts on
        /// DisplayValue instead.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ActiveProcessDataGrid.SortGrid("ProcessDisplayName", ListSortDirection.Ascending);
        }

        /// <summary>
        /// A single update pass with a BackgroundWorker DoWork signature. Unlike UpdateTimer, it
        /// reads all four metrics for every row whatever m_SortType is, and it raises DisplayValue
        /// for every row at the end.
        /// </summary>
        private void DoUpdate(object sender, DoWorkEventArgs e)
        {
            DispatchDelegate myDispatch;

            try
            {
                SynchDataSource();

                foreach (SessionItem i in GridDataSource)
                {
                    double newCPUUsage = ProcessPerformanceCounters.Instance().PercentCPUUsage((int)i.Pid);
                    if (newCPUUsage != i.PercentCPUUsage)
                    {
                        i.PercentCPUUsage = newCPUUsage;
                    }

                    i.MemoryValue = ProcessPerformanceCounters.Instance().PercentMemUsage((int)i.Pid);
                    i.ReadBytesPerSec = ProcessPerformanceCounters.Instance().PercentIOReadUsage((int)i.Pid);
                    i.WriteBytesPerSec = ProcessPerformanceCounters.Instance().PercentIOWriteUsage((int)i.Pid);
                   
                    if (m_SelectedItem.Pid == i.Pid)
                    {
                        m_SelectedItem.PercentCPUUsage = i.PercentCPUUsage;
                        m_SelectedItem.MemoryValue = i.MemoryValue;
                        m_SelectedItem.ReadBytesPerSec = i.ReadBytesPerSec;
                        m_SelectedItem.WriteBytesPerSec = i.WriteBytesPerSec;
                    }
                }

                // Update graph
                Process.GetProcessById((int)m_SelectedItem.Pid);
                if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                {
                    myDispatch = delegate()
                    {
                        ChartUsage.AddCPUDataPoint(m_SelectedItem.PercentCPUUsage);
                        ChartUsage.NotifyPropertyChanged("ChartDataSourceA");
                    };
                    Dispatch(myDispatch);
                }
                else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                {
                    myDispatch = delegate()
                    {
                        ChartUsage.AddMemoryDataPoint(m_SelectedItem.MemoryValue);
                    };
                    Dispatch(myDispatch);
                }
                else
                {
                    // The delegate captures these two strings; RoundBytesPerSec fills them with
                    // unit text through ref, and the header format then uses them.
                    string sRead = "";
                    string sWrite = "";
                    myDispatch = delegate()
                    {
                        ChartUsage.AddIOReadDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.ReadBytesPerSec, ref sRead), sRead);
                        ChartUsage.AddIOWriteDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.WriteBytesPerSec, ref sWrite), sWrite);
                        
                        ChartHeader.Text = string.Format(Globals.GetString("IDS_DISKIO_BYTES_SEC"), sRead, sWrite);
                    };

                    Dispatch(myDispatch);
                }

                if (m_PopoutChart != null)
                {
                    Visifire.Charts.DataPoint dp = new Visifire.Charts.DataPoint();

                    if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                    {
                        dp.YValue = Math.Round(m_SelectedItem.PercentCPUUsage, 2);
                        m_PopoutChart.AddDataPoint(dp, null);
                        m_PopoutChart.ChartMain.AddCPUDataPoint(dp.YValue);
                    }
                    else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                    {
                        dp.YValue = m_SelectedItem.MemoryValue;
                        m_PopoutChart.AddDataPoint(dp, null);
                        m_PopoutChart.ChartMain.AddMemoryDataPoint(dp.YValue);
                    }
                    else
                    {
                        // Disk mode feeds the popout two points, read then write, and passes the
                        // same raw values to its inner chart after rounding.
                        dp.YValue = m_SelectedItem.ReadBytesPerSec;

                        Visifire.Charts.DataPoint dp2 = new Visifire.Charts.DataPoint();
                        dp2.YValue = m_SelectedItem.WriteBytesPerSec;

                        m_PopoutChart.AddDataPoint(dp, dp2);

                        string units = "";
                        m_PopoutChart.ChartMain.AddIOReadDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.ReadBytesPerSec, ref units), units);
                        m_PopoutChart.ChartMain.AddIOWriteDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.WriteBytesPerSec, ref units), units);
                    }
                }
            }
            catch (ArgumentException)
            {
                m_SelectedItem.HasExited = true;
            }

            // Auto sort re-applies the last header choice, picked by the chart's mode, with the
            // stored direction.
            if (m_bAutoSort)
            {
                if (ChartUsage.ChartMode == ChartDisplayMode.CPU)
                {
                    myDispatch = delegate
                    {
                        ActiveProcessDataGrid.SortGrid("PercentCPUUsage", m_SortDirection);
                    };
                    Dispatch(myDispatch);
                }
                else if (ChartUsage.ChartMode == ChartDisplayMode.MEM)
                {
                    ActiveProcessDataGrid.SortGrid("MemoryValue", m_SortDirection);
                }
                else
                {
                    ActiveProcessDataGrid.SortGrid("IOBytesPerSec", m_SortDirection);
                }
            }


           
            // Each row re-announces DisplayValue so that the bound cells re-read it after the
            // pass.
            foreach (SessionItem i in GridDataSource)
            {
                i.NotifyPropertyChanged("DisplayValue");
            }

            myDispatch = delegate()
            {
                NotifyPropertyChanged("ItemCount");
                NotifyPropertyChanged("GridDataSource");
            };
            Dispatch(myDispatch);
        }

        /// <summary>
        /// Invoke at Render priority blocks the caller until the delegate has run on the UI thread,
        /// so the steps of each update pass reach the UI in order.
        /// </summary>
        private void Dispatch(DispatchDelegate d)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(d));
        }

        /// <summary>
        /// The sampling loop. Each pass checks the stop flag, stamps the time, and, while the
        /// control is visible, syncs rows, reads the current metric, charts the selection, re-sorts
        /// and notifies. It then sleeps out the rest of one second: a 300 ms pass sleeps 700 ms,
        /// and a pass of 1000 ms or more does not sleep.
        /// </summary>
        private void UpdateTimer()
        {
            DispatchDelegate myDispatch;
                        
            while (true)
            {
                lock (m_SyncRoot)
                {
                    if (m_bStopThread)
                        break;
                }


                // Taken at the start of the pass and shown in text_DataFrom at its end, so the
                // label gives the time the sample began.
                string sDateTime = DateTime.Now.ToString();

                Stopwatch elapsed = new Stopwatch();
                elapsed.Start();

                if (this.IsVisible)
                {

                    try
                    {
                        // Synchronise datasource
                        SynchDataSource();

                        // Only the metric for m_SortType is refreshed, and the other fields keep
                        // their last values. CPU rows raise DisplayValue only when the reading
                        // changed.
                        foreach (SessionItem i in GridDataSource)
                        {
                            if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                            {
                                double newCPUUsage = ProcessPerformanceCounters.Instance().PercentCPUUsage((int)i.Pid);
                                if (newCPUUsage != i.PercentCPUUsage)
                                {
                                    i.PercentCPUUsage = newCPUUsage;
                                    i.NotifyPropertyChanged("DisplayValue");
                                }
                                // The fresh value is also copied onto m_SelectedItem, which is the
                                // object the chart delegates below read from.
                                if (m_SelectedItem != null && m_SelectedItem.Pid == i.Pid)
                                {
                                    m_SelectedItem.PercentCPUUsage = i.PercentCPUUsage;
                                }
                            }
                            else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                            {
                                i.MemoryValue = ProcessPerformanceCounters.Instance().PercentMemUsage((int)i.Pid);
                                if (m_SelectedItem != null && m_SelectedItem.Pid == i.Pid)
                                {
                                    m_SelectedItem.MemoryValue = i.MemoryValue;
                                }
                            }
                            else
                            {
                                i.ReadBytesPerSec = ProcessPerformanceCounters.Instance().PercentIOReadUsage((int)i.Pid);
                                i.WriteBytesPerSec = ProcessPerformanceCounters.Instance().PercentIOWriteUsage((int)i.Pid);
                                if (m_SelectedItem != null && m_SelectedItem.Pid == i.Pid)
                                {
                                    m_SelectedItem.ReadBytesPerSec = i.ReadBytesPerSec;
                                    m_SelectedItem.WriteBytesPerSec = i.WriteBytesPerSec;
                                }
                            }
                            
                        }

                        // Update graph; there is nothing to chart until a row has been selected.
                        if (m_SelectedItem != null)
                        {
                            // Throws ArgumentException once the selected process has ended;
                            // control then goes to the catch, and no point is added.
                            Process.GetProcessById((int)m_SelectedItem.Pid);
                            if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                            {
                                myDispatch = delegate()
                                {
                                    ChartUsage.AddCPUDataPoint(m_SelectedItem.PercentCPUUsage);
                                    ChartUsage.NotifyPropertyChanged("ChartDataSourceA");
                                };
                                Dispatch(myDispatch);
                            }
                            else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                            {
                                myDispatch = delegate()
                                {
                                    ChartUsage.AddMemoryDataPoint(m_SelectedItem.MemoryValue);
                                };
                                Dispatch(myDispatch);
                            }
                            else
                            {
                                // Here the unit strings are locals inside the delegate, filled by
                                // RoundBytesPerSec and then used in the header text.
                                myDispatch = delegate()
                                {
                                    string sRead = "";
                                    string sWrite = "";
                                    ChartUsage.AddIOReadDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.ReadBytesPerSec, ref sRead), sRead);
                                    ChartUsage.AddIOWriteDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.WriteBytesPerSec, ref sWrite), sWrite);

                                    ChartHeader.Text = string.Format(Globals.GetString("IDS_DISKIO_BYTES_SEC"), sRead, sWrite);
                                };

                                Dispatch(myDispatch);
                            }

                            // The popout is checked inside the delegate, on the UI thread, where
                            // ChartUsage_MouseDoubleClick sets it and clears it.
                            myDispatch = delegate()
                            {
                                if (m_PopoutChart != null)
                                {
                                    Visifire.Charts.DataPoint dp = new Visifire.Charts.DataPoint();

                                    if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                                    {
                                        dp.YValue = Math.Round(m_SelectedItem.PercentCPUUsage, 2);
                                        m_PopoutChart.AddDataPoint(dp, null);
                                        m_PopoutChart.ChartMain.AddCPUDataPoint(dp.YValue);
                                    }
                                    else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                                    {
                                        dp.YValue = m_SelectedItem.MemoryValue;
                                        m_PopoutChart.AddDataPoint(dp, null);
                                        m_PopoutChart.ChartMain.AddMemoryDataPoint(dp.YValue);
                                    }
                                    else
                                    {
                                        dp.YValue = m_SelectedItem.ReadBytesPerSec;

                                        Visifire.Charts.DataPoint dp2 = new Visifire.Charts.DataPoint();
                                        dp2.YValue = m_SelectedItem.WriteBytesPerSec;

                                        m_PopoutChart.AddDataPoint(dp, dp2);

                                        // Read and write share one units string, so the write call
                                        // overwrites it after the read point has been added.
                                        string units = "";
                                        m_PopoutChart.ChartMain.AddIOReadDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.ReadBytesPerSec, ref units), units);
                                        m_PopoutChart.ChartMain.AddIOWriteDataPoint(Globals.RoundBytesPerSec(m_SelectedItem.WriteBytesPerSec, ref units), units);
                                    }
                                }
                            };

                            Dispatch(myDispatch);
                        }

                    }
                    catch (ArgumentException)
                    {
                        m_SelectedItem.HasExited = true;
                    }

                    // Re-sorting every pass moves rows as their values change; the direction is
                    // the one left by the last metric header click.
                    if (m_bAutoSort)
                    {
                        if (ChartUsage.ChartMode == ChartDisplayMode.CPU)
                        {
                            myDispatch = delegate
                            {
                                ActiveProcessDataGrid.SortGrid("PercentCPUUsage", m_SortDirection);
                            };
                            Dispatch(myDispatch);
                        }
                        else if (ChartUsage.ChartMode == ChartDisplayMode.MEM)
                        {
                            myDispatch = delegate
                            {
                                ActiveProcessDataGrid.SortGrid("MemoryValue", m_SortDirection);
                            };
                            Dispatch(myDispatch);
                        }
                        else
                        {
                            myDispatch = delegate
                            {
                                ActiveProcessDataGrid.SortGrid("IOBytesPerSec", m_SortDirection);
                            };
                            Dispatch(myDispatch);
                        }
                    }

                    // Notify property changes
                    myDispatch = delegate()
                    {
                        NotifyPropertyChanged("ItemCount");
                        NotifyPropertyChanged("GridDataSource");
                        text_DataFrom.Text = sDateTime;
                    };

                    Dispatch(myDispatch);
                }

                // The elapsed time covers the whole pass, including the time spent blocked in
                // Dispatch.
                long value = elapsed.ElapsedMilliseconds;
                if (value < 1000)
                {
                    Thread.Sleep(1000 - Convert.ToInt32(value));
                }
            }
        }

        /// <summary>
        /// Row count; UpdateTimer announces it after every visible pass.
        /// </summary>
        public int ItemCount
        {
            get {return m_SessionItems.Count;}
            
        }

        public SessionItem SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            // ProcessPriority is also announced because its getter reads the pid of the newly
            // selected row.
            set
            {
                m_SelectedItem = value;
                NotifyPropertyChanged("SelectedItem");
                NotifyPropertyChanged("ProcessPriority");
            }
        }

        /// <summary>
        /// Returns the unknown text when nothing is selected and the exited text when
        /// GetProcessById throws. Otherwise it maps the live priority class to a localized label,
        /// with Idle shown as low; a class not listed stays unknown.
        /// </summary>
        public string ProcessPriority
        {
            get
            {
                string sPriority = Globals.GetString("IDS_UNKNOWN");

                if (m_SelectedItem != null)
                {
                    Process p = null;
                    try
                    {
                        p = Process.GetProcessById((int)m_SelectedItem.Pid);
                    }
                    catch (Exception)
                    {
                        return Globals.GetString("IDS_EXITED");
                    }
                    switch (p.PriorityClass)
                    {
                        case ProcessPriorityClass.Idle:
                            sPriority = Globals.GetString("IDS_LOW");
                            break;
                        case ProcessPriorityClass.BelowNormal:
                            sPriority = Globals.GetString("IDS_BELOW_NORMAL");
                            break;
                        case ProcessPriorityClass.Normal:
                            sPriority = Globals.GetString("IDS_NORMAL");
                            break;
                        case ProcessPriorityClass.AboveNormal:
                            sPriority = Globals.GetString("IDS_ABOVE_NORMAL");
                            break;
                        case ProcessPriorityClass.High:
                            sPriority = Globals.GetString("IDS_HIGH");
                            break;
                        case ProcessPriorityClass.RealTime:
                            sPriority = Globals.GetString("IDS_REALTIME");
                            break;
                    }
                }

                return sPriority;
            }
        }

        public string ProcessCreationDate
        {
            get
            {
                return SelectedItem.StartTime;
            }
        }

        /// <summary>
        /// Makes the grid's row the selection, then, at Background priority, replaces chart series
        /// A with records for that pid read from the database. CPU and memory history are plotted,
        /// and in disk mode the series is only cleared. If the query throws, the chart is left
        /// untouched.
        /// </summary>
        private void ActiveProcessDataGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ActiveProcessDataGridControl grid = sender as ActiveProcessDataGridControl;
            if (grid.SelectedItem != null)
            {
                SelectedItem = grid.SelectedItem;

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    (Action)(() =>
                    {
                        List<MonitoredProcess> list = null;
                        try
                        {
                            // The second argument is passed to the data layer as given; its
                            // meaning is defined there.
                            list = Globals.DBEngine().GetProcessRecordsByPidAndTimeFrame(SelectedItem.Pid,
                                                                                      2).ToList();

                        }
                        catch (Exception)
                        {
                            return;
                        }
                        ChartUsage.ClearDataSourceA();
                        foreach (MonitoredProcess process in list)
                        {
                            if (ChartUsage.ChartMode == ChartDisplayMode.CPU)
                            {
                                ChartUsage.AddCPUDataPoint(Convert.ToDouble(process.CPUPercent));
                            }
                            else if (ChartUsage.ChartMode == ChartDisplayMode.MEM)
                            {
                                // The record's working set as a percent of physical memory, as
                                // PercentMemUsage gives it for the live value.
                                ChartUsage.AddMemoryDataPoint(Convert.ToDouble(process.WorkingSetSize) * 100 / ComputerInformation.TotalPhysicalMemory);
                            }
                        }

                        NotifyPropertyChanged("ProcessPriority");

                    })
                );
            }
        }

        /// <summary>
        /// Each click raises the priority by one class, from Idle up to RealTime. At RealTime a
        /// message is shown instead. ArgumentException, raised when the pid no longer exists, and
        /// Win32Exception, raised when the process denies access, are swallowed.
        /// </summary>
        private void PriorityIncreaseBtn_Click(object sender, RoutedEventArgs e)
        {

            // Rows already flagged as exited are ignored, so no process lookup is attempted for
            // them.
            if ((m_SelectedItem != null) && (m_SelectedItem.HasExited == false))
            {
                try
                {
                    Process p = Process.GetProcessById((int)m_SelectedItem.Pid);

                    if (p.PriorityClass == ProcessPriorityClass.RealTime)
                    {
                        MessageBox.Show(Globals.GetString("IDS_PRIORITY_MAX"));
                        return;
                    }
                    switch (p.PriorityClass)
                    {
                        case ProcessPriorityClass.Idle:
                            p.PriorityClass = ProcessPriorityClass.BelowNormal;
                            break;
                        case ProcessPriorityClass.BelowNormal:
                            p.PriorityClass = ProcessPriorityClass.Normal;
                            break;
                        case ProcessPriorityClass.Normal:
                            p.PriorityClass = ProcessPriorityClass.AboveNormal;
                            break;
                        case ProcessPriorityClass.AboveNormal:
                            p.PriorityClass = ProcessPriorityClass.High;
                            break;
                        case ProcessPriorityClass.High:
                            p.PriorityClass = ProcessPriorityClass.RealTime;
                            break;
                    }

                    NotifyPropertyChanged("ProcessPriority");
                }
                catch (ArgumentException)
                {
                }
                catch (Win32Exception)
                {
                }
            }
        }

        /// <summary>
        /// Each click lowers the priority by one class, from RealTime down to Idle. At Idle a
        /// message is shown instead. ArgumentException, raised when the pid no longer exists, and
        /// Win32Exception, raised when the process denies access, are swallowed.
        /// </summary>
        private void PriorityDecreaseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same guard as the increase button: a selection must exist and must not be flagged as
            // exited.
            if ((m_SelectedItem != null) && (m_SelectedItem.HasExited == false))
            {
                try
                {
                    Process p = Process.GetProcessById((int)m_SelectedItem.Pid);

                    if (p.PriorityClass == ProcessPriorityClass.Idle)
                    {
                        MessageBox.Show(Globals.GetString("IDS_PRIORITY_MIN"));
                        return;
                    }
                    switch (p.PriorityClass)
                    {
                        case ProcessPriorityClass.RealTime:
                            p.PriorityClass = ProcessPriorityClass.High;
                            break;
                        case ProcessPriorityClass.High:
                            p.PriorityClass = ProcessPriorityClass.AboveNormal;
                            break;
                        case ProcessPriorityClass.AboveNormal:
                            p.PriorityClass = ProcessPriorityClass.Normal;
                            break;
                        case ProcessPriorityClass.Normal:
                            p.PriorityClass = ProcessPriorityClass.BelowNormal;
                            break;
                        case ProcessPriorityClass.BelowNormal:
                            p.PriorityClass = ProcessPriorityClass.Idle;
                            break;
                    }

                    NotifyPropertyChanged("ProcessPriority");
                }
                catch (ArgumentException)
                {
                }
                catch (Win32Exception)
                {
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, with stronger wording when the row's recommendation is
        /// "Necessary", then kills the process. Any exception is swallowed, including a missing
        /// selection and a failed Kill. The row is not removed here: SynchDataSource flags it as
        /// exited on its next pass and drops it about 60 seconds later.
        /// </summary>
        private void EndProcessBtn_Click(object sender, RoutedEventArgs e)
        {
            Process p = null;

            try
            {
                // Confirm
                if (m_SelectedItem.ProcessRecommendation == "Necessary")
                {
                    MessageBoxResult result = MessageBox.Show(Globals.GetString("IDS_KILL_PROCESS_CRITICAL"),
                            Globals.GetString("IDS_MODULE_NAME"),
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Exclamation);

                    // Only an explicit No cancels; Yes continues to the kill.
                    if (result == MessageBoxResult.No)
                        return;
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(Globals.GetString("IDS_KILL_PROCESS_WARNING"),
                            Globals.GetString("IDS_MODULE_NAME"),
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Exclamation);

                    if (result == MessageBoxResult.No)
                        return;
                }
                p = Process.GetProcessById((int)m_SelectedItem.Pid);
                p.Kill();

                NotifyPropertyChanged("ProcessPriority");
            }
            catch(Exception)
            {
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Queues, at Background priority, the start of an update thread running UpdateTimer with
        /// an STA apartment, the sort-header subscription, and the setting of m_bInitialized.
        /// </summary>
        private void InitializeTimer(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
               (Action)(() =>
                {
                    m_UpdateThread = new Thread(new ThreadStart(UpdateTimer));
                    // TrySetApartmentState returns false instead of throwing when the state cannot
                    // be set.
                    m_UpdateThread.TrySetApartmentState(ApartmentState.STA);
                    m_UpdateThread.IsBackground = true;
                    m_UpdateThread.Start();

                    ActiveProcessDataGrid.SortSelectionChanged += OnDataGridSortSelectionChanged; ;
                    m_bInitialized = true;
                })
            );
            
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void ActiveProcessDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Paired with ScrollEnd, this keeps m_bDataGridScrolling true while the grid reports
        /// scrolling.
        /// </summary>
        private void ActiveProcessDataGrid_ScrollStart(object sender, RoutedEventArgs e)
        {
            m_bDataGridScrolling = true;
        }

        private void ActiveProcessDataGrid_ScrollEnd(object sender, RoutedEventArgs e)
        {
            m_bDataGridScrolling = false;
        }

        /// <summary>
        /// Opens one modal popout at a time, seeded with the points currently in ChartUsage for the
        /// active metric. While ShowDialog blocks, m_PopoutChart stays set, so the update thread
        /// keeps feeding it; it is cleared on return. Without a selection the dialog is never
        /// shown, and the field is reset at once.
        /// </summary>
        private void ChartUsage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_PopoutChart != null) return;

            m_PopoutChart = new PopoutChart();

            // Populate chart with existing datapoints
            if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
            {
                m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.CPU;
                // Points are copied in the reverse of the series' stored order.
                foreach(DataPoint d in ChartUsage.dataSeriesA.DataPoints.Reverse())
                {
                    m_PopoutChart.ChartMain.AddCPUDataPoint(d.YValue);
                }
            }
            else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
            {
                foreach (DataPoint d in ChartUsage.dataSeriesA.DataPoints.Reverse())
                {
                    m_PopoutChart.ChartMain.AddMemoryDataPoint(d.YValue);
                }
                m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.MEM;
            }
            else
            {
                foreach (DataPoint d in ChartUsage.dataSeriesA.DataPoints.Reverse())
                {
                    // Disk history is copied with the fixed unit label "Error", because the
                    // original unit strings are not kept in the series.
                    m_PopoutChart.ChartMain.AddIOReadDataPoint(d.YValue, "Error");
                }
                foreach (DataPoint d in ChartUsage.dataSeriesB.DataPoints.Reverse())
                {
                    m_PopoutChart.ChartMain.AddIOWriteDataPoint(d.YValue, "Error");
                }
                m_PopoutChart.ChartMain.ChartMode = ChartDisplayMode.DIO;
                m_PopoutChart.ChartMain.chartMain.AxesY[0].AxisMaximum = 100;
                m_PopoutChart.ChartMain.chartMain.AxesY[0].Interval = 10;
                // For disk data the popout uses an axis from 0 to 100 in steps of 10 and is told
                // not to use percent I/O.
                m_PopoutChart.UseIOPercent = false;
            }
            if (m_SelectedItem != null)
            {
                m_PopoutChart.Title = m_SelectedItem.ProcessDisplayName;
                m_PopoutChart.ShowDialog();
            }
            m_PopoutChart = null;
        }

        /// <summary>
        /// A CPU, MEM or DIO header turns auto sort on, flips the direction and sorts on the
        /// matching property. It also hides column 0 and shows row details for the selected row.
        /// For example, after a sort-type change the first click sorts descending and the second
        /// ascending. Any other header turns auto sort off and restores the column and details.
        /// </summary>
        public void OnDataGridSortSelectionChanged(object sender, Classes.SortSelectionChangedEventArgs e)
        {
            // if string at this stage, auto sort
            if ((e.SortDescription == "CPU") ||
                (e.SortDescription == "MEM") ||
                (e.SortDescription == "DIO"))
            {
                m_bAutoSort = true;

                if (m_SortDirection == ListSortDirection.Ascending)
                    m_SortDirection = ListSortDirection.Descending;
                else
                    m_SortDirection = ListSortDirection.Ascending;
                ActiveProcessDataGrid.ProcessGrid.Columns.ElementAt(0).Visibility = System.Windows.Visibility.Hidden;
                ActiveProcessDataGrid.ProcessGrid.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.VisibleWhenSelected;

                if (e.SortDescription == "CPU")
                {
                    ActiveProcessDataGrid.SortGrid("PercentCPUUsage", m_SortDirection);
                }
                else if (e.SortDescription == "MEM")
                {
                    ActiveProcessDataGrid.SortGrid("MemoryValue", m_SortDirection);
                }
                else if (e.SortDescription == "DIO")
                {
                    ActiveProcessDataGrid.SortGrid("IOBytesPerSec", m_SortDirection);
                }
            }
            else
            {
                m_bAutoSort = false;

                ActiveProcessDataGrid.ProcessGrid.Columns.ElementAt(0).Visibility = System.Windows.Visibility.Visible;
                ActiveProcessDataGrid.ProcessGrid.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.Collapsed;
            }

        }



    }
}

/*
 * Lists the machine's running processes in a WPF data grid, labels each with a recommendation from
 * an external software-information lookup, and sizes the five segments of a colored bar to match
 * the recommendation counts. UpdateData clears the grid, raises the load generation and starts
 * LoadData on a BackgroundTask. LoadData zeroes the counters and calls GetProcessInfoFromWMI,
 * which joins WMI Win32_Process rows to Process.GetProcesses(), classifies each process and queues
 * it to the dispatcher. On the UI thread each queued item is added to the grid's collection, and
 * the bar widths are recomputed and announced through PropertyChanged. The counters are written on
 * the worker thread and read on the UI thread. Unloading the control, or shutdown of its
 * dispatcher, stops the background threads.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using System.Threading;
using System.Threading.Tasks;

using System.IO.IsolatedStorage;
using System.Windows.Media.Animation;
using System.ComponentModel; /* For BackgroundWorker. */
using Microsoft.Win32;

using System.Windows.Controls.Primitives; // For Popup.
/* For Reflection. */

using BELVIVEL.Common;
using PCAnalyzerUI;

namespace DashboardPageWPFUI.Controls
{
    /// <summary>
    /// Interaction logic for ProgramsRunningUserControl.xaml
    /// </summary>
    public partial class ProgramsRunningUserControl : UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by NotifyPropertyChanged for the five pixel-width properties each time the bar is
        /// recomputed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties & Variables

        /// <summary>
        /// Pixel width of the colored bar that the segments divide. It holds 276 until
        /// OnRenderSizeChanged replaces it with the rounded width of the bar's grid.
        /// </summary>
        private int m_DynamicColorBarWidth_int = 276;

        private ObservableCollection<SessionItem> m_Running_SessionItems;
        public ObservableCollection<SessionItem> mProp_Running_SessionItems
        {
            get
            {
                return m_Running_SessionItems;
            }
            set
            {
                m_Running_SessionItems = value;
            }
        }

        private ObservableCollection<RunningProgramInfo_class> m_CollectionOf_RunningProgramInfo_class;
        public ObservableCollection<RunningProgramInfo_class> mProp_CollectionOf_RunningProgramInfo_class
        {
            get
            {
                return m_CollectionOf_RunningProgramInfo_class;
            }
            set
            {
                m_CollectionOf_RunningProgramInfo_class = value;
            }
        }

        #region Color Bar Counts & Percents

        /// <summary>
        /// Per-category counts. LoadData zeroes them before each load, and GetProcessInfoFromWMI
        /// increments one of them on the worker thread for every process it classifies.
        /// </summary>
        public ulong mProp_NumPgms_RunningRecommendation_Required_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_NumPgms_RunningRecommendation_NotRequired_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_NumPgms_RunningRecommendation_NotRecommended_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_NumPgms_RunningRecommendation_UserChoice_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_NumPgms_RunningRecommendation_Unknown_UInt64
        {
            get;
            private set;
        }


        /// <summary>
        /// Each category's count divided by m_Running_ItemCount_int. They are set only when that
        /// count is above zero and are not announced through PropertyChanged.
        /// </summary>
        public double mProp_Portion_RunningRecommendation_Required_double
        {
            get;
            private set;
        }
        public double mProp_Portion_RunningRecommendation_NotRequired_double
        {
            get;
            private set;
        }
        public double mProp_Portion_RunningRecommendation_NotRecommended_double
        {
            get;
            private set;
        }
        public double mProp_Portion_RunningRecommendation_UserChoice_double
        {
            get;
            private set;
        }
        public double mProp_Portion_RunningRecommendation_Unknown_double
        {
            get;
            private set;
        }


        /// <summary>
        /// Segment widths in pixels: each portion times m_DynamicColorBarWidth_int, rounded. The
        /// Unknown segment also takes any pixels that rounding leaves unassigned.
        /// </summary>
        public ulong mProp_PixelWidth_RunningRecommendation_Required_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_PixelWidth_RunningRecommendation_NotRequired_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_PixelWidth_RunningRecommendation_NotRecommended_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_PixelWidth_RunningRecommendation_UserChoice_UInt64
        {
            get;
            private set;
        }
        public ulong mProp_PixelWidth_RunningRecommendation_Unknown_UInt64
        {
            get;
            private set;
        }

        #endregion

        private Visibility m_ExpanderColumn_Visibility;
        /// <summary>
        /// The getter returns Collapsed whatever the backing field holds. The private setter only
        /// stores into the field.
        /// </summary>
        public Visibility mProp_ExpanderColumn_Visibility
        {
            get
            {
                return System.Windows.Visibility.Collapsed;
            }
            private set
            {
                m_ExpanderColumn_Visibility = value;
            }
        }

        /// <summary>
        /// Number of items actually added to the grid on the UI thread, and the divisor for the
        /// portions. Each dispatched add raises it by one, and LoadData sets it back to zero.
        /// </summary>
        private int m_Running_ItemCount_int;

        /// <summary>
        /// Raised on the UI thread at the start of each load. Queued adds from an earlier load are skipped.
        /// </summary>
        private int m_LoadGeneration_int;
        
        /// <summary>
        /// Runs LoadData and supplies its cancellation token. It is created once per control, and
        /// both unload and application shutdown stop its threads.
        /// </summary>
        private BackgroundTask oBackgroundTask;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Builds the grid binding and the background task. InitializeComponent must run before
        /// HideGridColumns and before the ItemsSource assignment, because both use the named
        /// DataGrid that it creates.
        /// </summary>
        public ProgramsRunningUserControl()
        {
            mProp_ExpanderColumn_Visibility = System.Windows.Visibility.Collapsed;
            InitializeComponent();

            mProp_ExpanderColumn_Visibility = System.Windows.Visibility.Collapsed;

            // Hides the publisher column by its header text, even though every item still gets a
            // publisher value.
            HideGridColumns();

            m_CollectionOf_RunningProgramInfo_class = new ObservableCollection<RunningProgramInfo_class>();
            // Binding the ObservableCollection makes each later Add or Clear show up in the grid
            // without any manual refresh.
            ProgramsRunningDataGrid_Name.ItemsSource = m_CollectionOf_RunningProgramInfo_class;

            // Construct a new background task.
            oBackgroundTask = new BackgroundTask();

            // Shutdown of the dispatcher stops the background threads even when the control is
            // never unloaded.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted_EventHandler;
        }

        /// <summary>
        /// Forwards to HandleAppShutdownEvent, which stops the threads with the same arguments as
        /// the unload path.
        /// </summary>
        private void Dispatcher_ShutdownStarted_EventHandler(object sender, EventArgs e)
        {
            HandleAppShutdownEvent();
        }

        #endregion

        #region Event Handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Unloading stops the background threads, so a load in progress does not keep dispatching
        /// to a control that is no longer shown.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            HandleUnloadEvent();
        }

        private void HandleUnloadEvent()
        {
            oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
        }

        private void HandleAppShutdownEvent()
        {
            oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
        }

        #endregion

        #region Update & Load Data Methods

        /// <summary>
        /// Starts a load on the background task. It returns at once without loading when there is
        /// no task, when a load is already running, or when the control is not visible, so a call
        /// made while hidden has no later effect.
        /// </summary>
        public void UpdateData()
        {
            if (null == oBackgroundTask)
            {
                return;
            }

            if (oBackgroundTask.IsBackgroundTaskRunning())
            {
                return;
            }

            if (!this.IsVisible)
            {
                Trace.WriteLine("Programs Running User Control is NOT visible, so skip loading data.");
                return;
            }

            // The generation is raised before the grid is cleared. Adds still queued from the
            // previous load carry the old number and are dropped in DispatchRunningProgramItem, so
            // they cannot reappear after the Clear.
            m_LoadGeneration_int++;
            m_CollectionOf_RunningProgramInfo_class.Clear();

            // The token is taken once here. The same token is passed to StartNew and to LoadData,
            // so a cancellation can stop the task before it starts or at any checkpoint inside it.
            CancellationToken oCancellationToken = oBackgroundTask.Tasks_CancellationToken;

            // The task is stored on the background task so that IsBackgroundTaskRunning can refuse
            // a second load while this one is still running.
            oBackgroundTask.Background_Task = Task.Factory.StartNew(() =>
            {
                try
                {
                    // An OperationCanceledException thrown from inside the load is traced instead
                    // of faulting the task. Other exceptions are caught inside
                    // GetProcessInfoFromWMI.
                    LoadData(oCancellationToken);
                }
                catch (OperationCanceledException oOperationCanceledException)
                {
                    Trace.WriteLine("Dashboard UI:ProgramsRunningUserControl:UpdateData() oOperationCanceledException msg: " + oOperationCanceledException.Message);
                }
            }, oCancellationToken);

            SortRunningProgramsGrid();
        }

        /// <summary>
        /// Runs on the worker thread. The counters are zeroed here rather than in UpdateData, so
        /// they start from zero on the same thread that increments them.
        /// </summary>
        private void LoadData(CancellationToken oCancellationToken)
        {
            if (DashboardData.DashboardPage.HaveWeBeenCancelled(oCancellationToken))
            {
                return;
            }

            // The item count is zeroed on the worker thread, while the UI thread raises it as the
            // queued adds run.
            m_Running_ItemCount_int = 0;
            mProp_NumPgms_RunningRecommendation_Required_UInt64 = 0;
            mProp_NumPgms_RunningRecommendation_NotRequired_UInt64 = 0;
            mProp_NumPgms_RunningRecommendation_NotRecommended_UInt64 = 0;
            mProp_NumPgms_RunningRecommendation_UserChoice_UInt64 = 0;
            mProp_NumPgms_RunningRecommendation_Unknown_UInt64 = 0;

            // Returns once every process has been classified and queued. The queued adds may still
            // be waiting on the dispatcher when control comes back here.
            GetProcessInfoFromWMI(oCancellationToken);

            if (DashboardData.DashboardPage.HaveWeBeenCancelled(oCancellationToken))
            {
                return;
            }
            SortRunningProgramsGrid();
        }

        /// <summary>
        /// Converts the counts into bar segments. Each count is divided by the added item count to
        /// give a portion; each portion is multiplied by the bar width and rounded, and any
        /// shortfall goes to Unknown. When no items have been added, nothing is changed and the
        /// previous widths stay as they are.
        /// </summary>
        private void CalculateRecommendationPercentages()
        {
            // Converting the count to double makes each ulong-by-double division a floating-point
            // division, so a portion is a fraction rather than a truncated zero.
            double total = m_Running_ItemCount_int;
            if (total > 0)
            {
                // Calculate the percentages of each.
                mProp_Portion_RunningRecommendation_Required_double = mProp_NumPgms_RunningRecommendation_Required_UInt64 / total;
                mProp_Portion_RunningRecommendation_NotRequired_double = mProp_NumPgms_RunningRecommendation_NotRequired_UInt64 / total;
                mProp_Portion_RunningRecommendation_NotRecommended_double = mProp_NumPgms_RunningRecommendation_NotRecommended_UInt64 / total;
                mProp_Portion_RunningRecommendation_UserChoice_double = mProp_NumPgms_RunningRecommendation_UserChoice_UInt64 / total;
                mProp_Portion_RunningRecommendation_Unknown_double = mProp_NumPgms_RunningRecommendation_Unknown_UInt64 / total;

                // Calculate how many pixels these are.
                mProp_PixelWidth_RunningRecommendation_Required_UInt64 = (UInt64)Math.Round(mProp_Portion_RunningRecommendation_Required_double * m_DynamicColorBarWidth_int);
                mProp_PixelWidth_RunningRecommendation_NotRequired_UInt64 = (UInt64)Math.Round(mProp_Portion_RunningRecommendation_NotRequired_double * m_DynamicColorBarWidth_int);
                mProp_PixelWidth_RunningRecommendation_NotRecommended_UInt64 = (UInt64)Math.Round(mProp_Portion_RunningRecommendation_NotRecommended_double * m_DynamicColorBarWidth_int);
                mProp_PixelWidth_RunningRecommendation_UserChoice_UInt64 = (UInt64)Math.Round(mProp_Portion_RunningRecommendation_UserChoice_double * m_DynamicColorBarWidth_int);
                mProp_PixelWidth_RunningRecommendation_Unknown_UInt64 = (UInt64)Math.Round(mProp_Portion_RunningRecommendation_Unknown_double * m_DynamicColorBarWidth_int);

                UInt64 sum_int = mProp_PixelWidth_RunningRecommendation_Required_UInt64 + mProp_PixelWidth_RunningRecommendation_NotRequired_UInt64 + mProp_PixelWidth_RunningRecommendation_NotRecommended_UInt64 + mProp_PixelWidth_RunningRecommendation_UserChoice_UInt64 + mProp_PixelWidth_RunningRecommendation_Unknown_UInt64;

                // In the 7-item example the difference is 276 − 275 = 1, so Unknown grows from 39
                // to 40 and the segments fill the bar exactly. When rounding overshoots, the
                // difference is negative and no segment is changed.
                Int32 difference_int = m_DynamicColorBarWidth_int - (Int32)sum_int;
                if (difference_int > 0)
                {
                    mProp_PixelWidth_RunningRecommendation_Unknown_UInt64 += (UInt64)difference_int;
                }

                // Only the pixel widths are announced. Bindings to the counts or portions are not
                // told when those change.
                NotifyPropertyChanged("mProp_PixelWidth_RunningRecommendation_Required_UInt64");
                NotifyPropertyChanged("mProp_PixelWidth_RunningRecommendation_NotRequired_UInt64");
                NotifyPropertyChanged("mProp_PixelWidth_RunningRecommendation_NotRecommended_UInt64");
                NotifyPropertyChanged("mProp_PixelWidth_RunningRecommendation_UserChoice_UInt64");
                NotifyPropertyChanged("mProp_PixelWidth_RunningRecommendation_Unknown_UInt64");
            }
        }

        /// <summary>
        /// Collects the running processes and dispatches an item for each one.
        /// </summary>
        private void GetProcessInfoFromWMI(CancellationToken oCancellationToken)
        {
            try
            {
                if (DashboardData.DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                {
                    return;
                }

                // Only these columns are requested. ProcessId is the join key, and the other
                // columns feed the name, path and lookup used below.
                string myQuery = "SELECT ProcessId, ExecutablePath, CommandLine, Name, Caption, Description, CreationClassName FROM Win32_Process";

                using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(myQuery))
                {
                    using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
                    {
                        // Joins the live Process list to the WMI rows on the process id. ProcessId
                        // arrives as UInt32 and is unboxed before being narrowed to Int32. A
                        // process found in only one of the two snapshots is left out. The query is
                        // deferred, so it runs when the foreach enumerates it.
                        var wmi_pis = from p in Process.GetProcesses()
                                      join mo in managementObjectCollection.Cast<ManagementObject>()
                                      on p.Id equals (Int32)(UInt32)mo["ProcessId"]
                                      select new
                                      {
                                          Process = p,
                                          ExecutablePath = (string)mo["ExecutablePath"],
                                          CommandLine = (string)mo["CommandLine"],
                                          Name = (string)mo["Name"],
                                          Caption = (string)mo["Caption"],
                                          Description = (string)mo["Description"],
                                          CreationClassName = (string)mo["CreationClassName"]
                                      };

                        if (DashboardData.DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                        {
                            return;
                        }

                        // Each process has its own try block, so a failure on one process is
                        // traced and skips only that process, without stopping the loop or adding
                        // to any counter after the point of failure.
                        foreach (var wmi_pi in wmi_pis)
                        {
                            try
                            {
                                if (DashboardData.DashboardPage.HaveWeBeenCancelled(oCancellationToken))
                                {
                                    return;
                                }

                                // These two entries are left out of both the grid and the counts.
                                if ((wmi_pi.Name == "System Idle Process") || (wmi_pi.Name == "System"))
                                {
                                    continue; // "Jump" to next foreach loop item.
                                }

                                RunningProgramInfo_class oRunningProgramInfo_class = new RunningProgramInfo_class();

                                // Caption is the starting name. It is replaced by the file
                                // description whenever an executable path is available.
                                oRunningProgramInfo_class.mProp_ProgramName_string = wmi_pi.Caption;

                                // Only processes with an executable path are classified, counted
                                // and dispatched. A process whose path WMI leaves empty does not
                                // appear in the grid.
                                if (!string.IsNullOrWhiteSpace(wmi_pi.ExecutablePath))
                                {
                                    string ExecutablePath_string = wmi_pi.ExecutablePath;

                                    OperatingSystem operatingSystemInfo = System.Environment.OSVersion;

                                    // 6.X is all the same thing (6.1 == Windows7 for instance)
                                    if (operatingSystemInfo.Version.Major >= 6)
                                    {
                                        // Only the exact spellings "system32" and "System32" are
                                        // rewritten. A path with any other casing is passed on
                                        // unchanged.
                                        if (ExecutablePath_string.Contains("system32"))
                                        {
                                            ExecutablePath_string = ExecutablePath_string.Replace("system32", "sysnative");
                                        }
                                        if (ExecutablePath_string.Contains("System32"))
                                        {
                                            ExecutablePath_string = ExecutablePath_string.Replace("System32", "sysnative");
                                        }
                                    }
                                    // This reads the version resource of the file at the rewritten
                                    // path. If the read throws, for example because the file is
                                    // missing, the per-process catch skips that process before any
                                    // counter is incremented.
                                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(ExecutablePath_string);
                                    var PublisherName_string = myFileVersionInfo.CompanyName;

                                    oRunningProgramInfo_class.mProp_ProgramName_string = myFileVersionInfo.FileDescription;
                                    oRunningProgramInfo_class.mProp_ProgramPublisher_string = PublisherName_string;

                                    // Obtain status recommendation from external file
                                    XElement xelement = PCAnalyzerUI.ExternalSoftwareInformation.Instance.SoftwareInformation(wmi_pi.Name);
                                    if (xelement == null)
                                    {
                                        mProp_NumPgms_RunningRecommendation_Unknown_UInt64++;
                                        oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_UNKNOWN;
                                    }
                                    else
                                    {
                                        // If the returned element has no status child, reading
                                        // Value throws, and the process is skipped without being
                                        // counted or dispatched.
                                        string status = xelement.Element("status").Value;
                                        // Y, N, X and U map to the four named categories. Any
                                        // other status text is counted as Unknown, exactly like a
                                        // missing entry.
                                        if (status == "N")
                                        {
                                            mProp_NumPgms_RunningRecommendation_NotRequired_UInt64++;
                                            oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_NOT_REQUIRED;
                                        }
                                        else if (status == "Y")
                                        {
                                            mProp_NumPgms_RunningRecommendation_Required_UInt64++;
                                            oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_REQUIRED;
                                        }
                                        else if (status == "X")
                                        {
                                            mProp_NumPgms_RunningRecommendation_NotRecommended_UInt64++;
                                            oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_NOT_RECOMMENDED;
                                        }
                                        else if (status == "U")
                                        {
                                            mProp_NumPgms_RunningRecommendation_UserChoice_UInt64++;
                                            oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_USER_CHOICE;
                                        }
                                        else
                                        {
                                            mProp_NumPgms_RunningRecommendation_Unknown_UInt64++;
                                            oRunningProgramInfo_class.mProp_ProgramRecommendation_string = Properties.Resources.IDS_RECOMMENDATION_UNKNOWN;
                                        }
                                    }
                                    
                                    // The counter was incremented on this thread before the item
                                    // is queued, so the counts can run ahead of
                                    // m_Running_ItemCount_int until the queued adds have run.
                                    DispatchRunningProgramItem(oRunningProgramInfo_class);
                                }
                            }
                            catch (Exception myException)
                            {
                                Trace.WriteLine(myException.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception myException)
            {
                Trace.WriteLine(myException.Message);
            }
        }

        /// <summary>
        /// Queues the add at Background priority on the UI thread. The generation is read when the
        /// item is queued and compared again when the add runs, so if UpdateData has started a
        /// newer load in between, the item is dropped and nothing is counted.
        /// </summary>
        private void DispatchRunningProgramItem(RunningProgramInfo_class item)
        {
            int generation_int = m_LoadGeneration_int;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (generation_int != m_LoadGeneration_int)
                {
                    return;
                }

                m_CollectionOf_RunningProgramInfo_class.Add(item);
                m_Running_ItemCount_int += 1;

                // The bar is recomputed after every add, so it grows step by step as items arrive,
                // not once at the end of the load.
                CalculateRecommendationPercentages();

            }));
        }

        private void SortRunningProgramsGrid()
        {
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Matches columns by their header text against the resource string. The null check covers
        /// a grid that has not been created, and Hidden keeps the column's layout slot instead of
        /// collapsing it.
        /// </summary>
        private void HideGridColumns()
        {
            if (null == ProgramsRunningDataGrid_Name)
            {
                return;
            }
            foreach (DataGridColumn column in ProgramsRunningDataGrid_Name.Columns)
            {
                if (column.Header.ToString() == Properties.Resources.IDS_COLUMN_HEADING_PUBLISHER)
                {
                    column.Visibility = Visibility.Hidden;
                }
            }
        }

        #endregion

        #region Testing

        /// <summary>
        /// When the control's width changes, the bar width is taken from the rounded ActualWidth of
        /// the named colored-area grid and the segments are recomputed. If that grid cannot be
        /// found, the previous width is kept.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo Arg_SizeChangedInfo)
        {
            if (Arg_SizeChangedInfo.WidthChanged)
            {
                string ColoredAreaName_string = "ProgramsRunningColoredBarContentArea_Name";
                // FindName looks the grid up by its XAML name; the cast assumes the element found
                // is a Grid.
                Grid current_Grid_Name = (Grid)this.FindName(ColoredAreaName_string);
                if (null != current_Grid_Name)
                {
                    m_DynamicColorBarWidth_int = (int)Math.Round(current_Grid_Name.ActualWidth);

                    CalculateRecommendationPercentages();
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Methods

        /// <summary>
        /// Checks for subscribers first, because raising an event with no handlers attached would
        /// throw a NullReferenceException.
        /// </summary>
        private void NotifyPropertyChanged(String PropertyName_string)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
            }
        }
        #endregion
    }
}

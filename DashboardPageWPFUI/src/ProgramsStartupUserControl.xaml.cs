/*
 * Shows the startup programs in a grid and draws a colored bar split by recommendation. UpdateData
 * clears the list and starts a background task that takes a snapshot of the startup sessions from
 * PMDataManager and queues each one to the UI thread through DispatchStartupItem. On the UI
 * thread, each item is counted under its ProcessStatus and added to the bound collection, and
 * CalculateRecommendationPercentages turns the counts into segment widths for the bar. A load
 * generation counter, raised each time UpdateData starts a load, lets items queued by an older
 * load drop out. Unloading or app shutdown stops the background task, and width changes of the
 * bar's grid recompute the segments.
 */
namespace DashboardPageWPFUI.Controls
{
    using BELVIVEL.Common;
    using DashboardData;
    using PCAnalyzerUI;
    using PCAnalyzerUI.Classes;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Threading;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for ProgramsStartupUserControl.xaml
    /// </summary>
    public partial class ProgramsStartupUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties.
        /// <summary>
        /// Exposes the collection that the constructor hands to the grid as its data source; the
        /// counts and widths below describe the items in it.
        /// </summary>
        public ObservableCollection<SessionItem> mProp_Startup_SessionItems
        {
            get { return m_Startup_SessionItems; }
            set { m_Startup_SessionItems = value; }
        }

        private ObservableCollection<SessionItem> m_Startup_SessionItems;

        /// <summary>
        /// LoadData fills the list only while this holds the default PM_STATE value.
        /// </summary>
        private PM_STATE m_StartupItems_DisplayState;
        /// <summary>
        /// Number of items added on the UI thread for the current load. It is the divisor in
        /// CalculateRecommendationPercentages, which does nothing while it is zero.
        /// </summary>
        private int m_Startup_ItemCount_int;

        /// <summary>
        /// Raised on the UI thread at the start of each load. Queued adds from an earlier load are skipped.
        /// </summary>
        private int m_LoadGeneration_int;

        /// <summary>
        /// Per-recommendation counts. LoadData zeroes them at the start of a load, and
        /// DispatchStartupItem increments them one at a time on the UI thread.
        /// </summary>
        public ulong mProp_NumPgms_StartupRecommendation_Required_UInt64 { get; private set; }
        public ulong mProp_NumPgms_StartupRecommendation_NotRequired_UInt64 { get; private set; }
        public ulong mProp_NumPgms_StartupRecommendation_NotRecommended_UInt64 { get; private set; }
        public ulong mProp_NumPgms_StartupRecommendation_UserChoice_UInt64 { get; private set; }
        public ulong mProp_NumPgms_StartupRecommendation_Unknown_UInt64 { get; private set; }
      
        /// <summary>
        /// Fraction of the item count in each category, between 0 and 1. They keep their last
        /// values while the count is zero.
        /// </summary>
        public double mProp_Portion_StartupRecommendation_Required_double { get; private set; }
        public double mProp_Portion_StartupRecommendation_NotRequired_double { get; private set; }
        public double mProp_Portion_StartupRecommendation_NotRecommended_double { get; private set; }
        public double mProp_Portion_StartupRecommendation_UserChoice_double { get; private set; }
        public double mProp_Portion_StartupRecommendation_Unknown_double { get; private set; }

        /// <summary>
        /// Segment widths in pixels for the colored bar. These are the only properties that raise
        /// PropertyChanged.
        /// </summary>
        public ulong mProp_PixelWidth_StartupRecommendation_Required_UInt64 { get; private set; }
        public ulong mProp_PixelWidth_StartupRecommendation_NotRequired_UInt64 { get; private set; }
        public ulong mProp_PixelWidth_StartupRecommendation_NotRecommended_UInt64 { get; private set; }
        public ulong mProp_PixelWidth_StartupRecommendation_UserChoice_UInt64 { get; private set; }
        public ulong mProp_PixelWidth_StartupRecommendation_Unknown_UInt64 { get; private set; }
        #endregion Properties.

        private void NotifyPropertyChanged(string PropertyName_string)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
            }
        }

        BackgroundTask oBackgroundTask;
        /// <summary>
        /// Width in pixels that the five segments share. It stays 76 until OnRenderSizeChanged
        /// finds the bar's grid and reads its actual width.
        /// </summary>
        private int m_DynamicColorBarWidth_int = 76;

        public ProgramsStartupUserControl()
        {           
            this.InitializeComponent();
            // Runs right after InitializeComponent because the grid and its columns from the XAML
            // must already exist; it returns early if they don't.
            this.HideGridColumns();

            m_Startup_SessionItems = new ObservableCollection<SessionItem>();
            // The grid keeps this instance, so UpdateData clears it and DispatchStartupItem adds
            // to it rather than replacing it.
            this.ProgramsStartupDataGrid_Name.GridDataSource = this.m_Startup_SessionItems;

            this.oBackgroundTask = new BackgroundTask();

            this.Dispatcher.ShutdownStarted += new EventHandler(this.Dispatcher_ShutdownStarted_EventHandler);
        }

        private void Dispatcher_ShutdownStarted_EventHandler(object sender, EventArgs e)
        {
            this.HandleAppShutdownEvent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.HandleUnloadEvent();
        }

        private void HandleUnloadEvent()
        {
            // When the UI tab becomes not loaded or not visible, cancel the background task!
            this.oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
            // Don't clear the list - to preserve the ui state for when the tab becomes visible again
        }

        private void HandleAppShutdownEvent()
        {
            // Cancel the background thread when the app shuts down!
            this.oBackgroundTask.ShutdownBackgroundThreads(true, 30000);
        }

        /// <summary>
        /// Starts a fresh load unless the background task is missing, already running, or the
        /// control is hidden; a call that returns early keeps the current list and counts. The list
        /// is cleared on the UI thread before the task starts, so the first queued add lands in an
        /// empty collection.
        /// </summary>
        public void UpdateData()
        {
            if (this.oBackgroundTask == null)
            {
                return;
            }

            // Currently tab is loaded
            if (this.oBackgroundTask.IsBackgroundTaskRunning())
            {
                return;
            }

            // Don't call the PC Data Manager when the tab is not visible...
            if (!this.IsVisible)
            {
                return;
            }

            // Clear list before adding any items. This assumes the UpdateData method is called
            // any time the tab is made active - or visible.
            this.m_LoadGeneration_int++;
            // The generation is raised before clearing, so adds still queued from the previous
            // load see a mismatch and return without touching the new list or counts.
            this.m_Startup_SessionItems.Clear();

            // Taken once here so that StartNew and LoadData use the same token for this run.
            CancellationToken oCancellationToken = this.oBackgroundTask.Tasks_CancellationToken; // capture inside closure             

            this.oBackgroundTask.Background_Task = Task.Factory.StartNew(() =>
            {
                try
                {
                    this.LoadData(oCancellationToken);
                }
                catch (OperationCanceledException e)
                {
                    // Only cancellation is caught and traced here; any other exception from
                    // LoadData is left on the task.
                    Trace.WriteLine("Dashboard UI:ProgramsStartupUserControl:UpdateData() oOperationCanceledException msg: " + e.Message);
                }
                return;
            }, oCancellationToken);
        }

        /// <summary>
        /// Runs on the background thread and queues each item to the UI thread. A cancel stops
        /// further queueing, but items already queued are still added unless a newer load has begun.
        /// </summary>
        private void LoadData(CancellationToken oCancellationToken)
        {
            // Cancellation is checked once before any work and again before each item.
            if(DashboardPage.HaveWeBeenCancelled(oCancellationToken)) { return; }

            if (this.m_StartupItems_DisplayState == default(PM_STATE)) // Only display the startup items only - for now...
            {
                // The counters are zeroed here on the background thread before the first item is
                // queued, and the UI-side increments then build them back up item by item.
                m_Startup_ItemCount_int = 0;
                this.mProp_NumPgms_StartupRecommendation_Required_UInt64 = 0;
                this.mProp_NumPgms_StartupRecommendation_NotRequired_UInt64 = 0;
                this.mProp_NumPgms_StartupRecommendation_NotRecommended_UInt64 = 0;
                this.mProp_NumPgms_StartupRecommendation_UserChoice_UInt64 = 0;
                this.mProp_NumPgms_StartupRecommendation_Unknown_UInt64 = 0;

                // Enumerate List<T> using ToArray - will not throw an Enumeration modified exception (from another thread)!
                foreach (SessionItem oSessionItem in PMDataManager.Instance().StartupSessions.ToArray())
                {
                    // Breaking only stops further queueing, so the counts and widths reflect the
                    // items queued before the cancel.
                    if(DashboardPage.HaveWeBeenCancelled(oCancellationToken)) { break; }
                    DispatchStartupItem(oSessionItem);
                }
            }
        }

        private void CalculateRecommendationPercentages()
        {
            // Recomputes the bar from the current counts. Each portion is its count divided by the
            // total, and each width is that portion times the bar width, rounded with Math.Round,
            // which rounds halves to the nearest even number.
            double dbnStartupItemCount = m_Startup_ItemCount_int;

            if (dbnStartupItemCount > 0)
            {
                this.mProp_Portion_StartupRecommendation_Required_double = this.mProp_NumPgms_StartupRecommendation_Required_UInt64 / dbnStartupItemCount;
                this.mProp_Portion_StartupRecommendation_NotRequired_double = this.mProp_NumPgms_StartupRecommendation_NotRequired_UInt64 / dbnStartupItemCount;
                this.mProp_Portion_StartupRecommendation_NotRecommended_double = this.mProp_NumPgms_StartupRecommendation_NotRecommended_UInt64 / dbnStartupItemCount;
                this.mProp_Portion_StartupRecommendation_UserChoice_double = this.mProp_NumPgms_StartupRecommendation_UserChoice_UInt64 / dbnStartupItemCount;
                this.mProp_Portion_StartupRecommendation_Unknown_double = this.mProp_NumPgms_StartupRecommendation_Unknown_UInt64 / dbnStartupItemCount;

                // For example, with a 76-pixel bar and Required 1, NotRequired 1 and Unknown 1 out
                // of 3, each portion is 0.333 and each width rounds 25.33 down to 25.
                this.mProp_PixelWidth_StartupRecommendation_Required_UInt64 = (UInt64)Math.Round((this.mProp_Portion_StartupRecommendation_Required_double * this.m_DynamicColorBarWidth_int));
                this.mProp_PixelWidth_StartupRecommendation_NotRequired_UInt64 = (UInt64)Math.Round((this.mProp_Portion_StartupRecommendation_NotRequired_double * this.m_DynamicColorBarWidth_int));
                this.mProp_PixelWidth_StartupRecommendation_NotRecommended_UInt64 = (UInt64)Math.Round((this.mProp_Portion_StartupRecommendation_NotRecommended_double * this.m_DynamicColorBarWidth_int));
                this.mProp_PixelWidth_StartupRecommendation_UserChoice_UInt64 = (UInt64)Math.Round((this.mProp_Portion_StartupRecommendation_UserChoice_double * this.m_DynamicColorBarWidth_int));
                this.mProp_PixelWidth_StartupRecommendation_Unknown_UInt64 = (UInt64)Math.Round((this.mProp_Portion_StartupRecommendation_Unknown_double * this.m_DynamicColorBarWidth_int));

                UInt64 TotalWidth = this.mProp_PixelWidth_StartupRecommendation_Required_UInt64
                    + this.mProp_PixelWidth_StartupRecommendation_NotRequired_UInt64
                    + this.mProp_PixelWidth_StartupRecommendation_NotRecommended_UInt64
                    + this.mProp_PixelWidth_StartupRecommendation_UserChoice_UInt64
                    + this.mProp_PixelWidth_StartupRecommendation_Unknown_UInt64;

                // In that example the widths total 75, so the difference is 1. A positive
                // difference goes to the Unknown segment so the bar fills its full width; a
                // negative one leaves the widths as rounded.
                int difference_int = m_DynamicColorBarWidth_int - (int)TotalWidth;

                if (difference_int > 0) // Fudge to get the widts to be exactly the available space on the UI.
                {
                    this.mProp_PixelWidth_StartupRecommendation_Unknown_UInt64 += (UInt64)difference_int;
                }

                // Only the widths are announced; counts and portions change without a
                // notification.
                this.NotifyPropertyChanged("mProp_PixelWidth_StartupRecommendation_Required_UInt64");
                this.NotifyPropertyChanged("mProp_PixelWidth_StartupRecommendation_NotRequired_UInt64");
                this.NotifyPropertyChanged("mProp_PixelWidth_StartupRecommendation_NotRecommended_UInt64");
                this.NotifyPropertyChanged("mProp_PixelWidth_StartupRecommendation_UserChoice_UInt64");
                this.NotifyPropertyChanged("mProp_PixelWidth_StartupRecommendation_Unknown_UInt64");
            }
        }

        private void DispatchStartupItem(SessionItem item)
        {
            // Read on the background thread when the item is queued, so the closure remembers
            // which load the item belongs to.
            int generation_int = this.m_LoadGeneration_int;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                // An item from an earlier load is dropped without counting or adding it.
                if (generation_int != this.m_LoadGeneration_int)
                {
                    return;
                }

                // Exact string match on ProcessStatus. N, Y, X and U each have their own counter,
                // and any other value, null or empty included, counts as unknown.
                if (item.ProcessStatus == "N")
                {
                    mProp_NumPgms_StartupRecommendation_NotRequired_UInt64++;
                }
                else if (item.ProcessStatus == "Y")
                {
                    mProp_NumPgms_StartupRecommendation_Required_UInt64++;
                }
                else if (item.ProcessStatus == "X")
                {
                    mProp_NumPgms_StartupRecommendation_NotRecommended_UInt64++;
                }
                else if (item.ProcessStatus == "U")
                {
                    mProp_NumPgms_StartupRecommendation_UserChoice_UInt64++;
                }
                else
                {
                    mProp_NumPgms_StartupRecommendation_Unknown_UInt64++;
                }
                
                // Adding, counting and recomputing all run on the UI thread, so the bar is resized
                // after every item rather than once at the end.
                this.m_Startup_SessionItems.Add(item);
                this.m_Startup_ItemCount_int += 1;
                
                CalculateRecommendationPercentages();
                return;
            }));
        }   

        /// <summary>
        /// Collapses columns whose header is null or blank, and the process type, publisher and
        /// usage columns. The remaining width is shared out in star units.
        /// </summary>
        private void HideGridColumns()
        {
            if (this.ProgramsStartupDataGrid_Name == null)
            {
                return;
            }

            if (this.ProgramsStartupDataGrid_Name.ProcessGrid == null)
            {
                return;
            }

            string sColumnHeader;
            foreach (System.Windows.Controls.DataGridColumn my_DataGridColumn in this.ProgramsStartupDataGrid_Name.ProcessGrid.Columns)
            {
                if (my_DataGridColumn.Header != null)
                {
                    sColumnHeader = my_DataGridColumn.Header.ToString();

                    if (string.IsNullOrWhiteSpace(sColumnHeader)
                        || sColumnHeader == DashboardPageWPFUI.Properties.Resources.IDS_COLUMN_HEADING_PROCESS_TYPE
                        || sColumnHeader == DashboardPageWPFUI.Properties.Resources.IDS_COLUMN_HEADING_PUBLISHER
                        || sColumnHeader == DashboardPageWPFUI.Properties.Resources.IDS_COLUMN_HEADER_USAGE)
                    {
                        my_DataGridColumn.Visibility = Visibility.Collapsed;
                    }
                    else if (sColumnHeader == DashboardPageWPFUI.Properties.Resources.IDS_COLUMN_HEADING_PROCESS_NAME)
                    {
                        // Star sizes are relative. With one other column visible, the weights 2,
                        // 1.15 and 1 sum to 4.15, so the name column takes 2/4.15, about 48
                        // percent, of the width.
                        my_DataGridColumn.Width = new DataGridLength(2, DataGridLengthUnitType.Star);
                    }
                    else if (sColumnHeader == DashboardPageWPFUI.Properties.Resources.IDS_COLUMN_HEADING_RECOMMENDATION)
                    {
                        my_DataGridColumn.Width = new DataGridLength(1.15, DataGridLengthUnitType.Star);
                    }
                    else
                    {
                        my_DataGridColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    }
                }
                else
                {
                    my_DataGridColumn.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Reacts only to width changes. The bar's grid is looked up by name, its actual width is
        /// rounded into the bar width, and the segments are recomputed; if the grid is not found,
        /// the old width stays.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo Arg_SizeChangedInfo)
        {
            if (Arg_SizeChangedInfo.WidthChanged)
            {
                string sGridName = "ProgramsStarupColoredBarContentArea_Name";
                Grid myShellGrid = (Grid)this.FindName(sGridName);  // Cast into the Grid object.

                if (myShellGrid != null)
                {
                    m_DynamicColorBarWidth_int = (int)Math.Round(myShellGrid.ActualWidth);
                    this.CalculateRecommendationPercentages();
                }
            }
        }

    }
}

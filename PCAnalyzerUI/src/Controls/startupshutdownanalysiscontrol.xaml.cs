/*
 * Shows either startup or shutdown session items, chosen by the PM_STATE given to the constructor,
 * in a grid sorted descending by the selected metric (CPU, disk or memory). The constructor starts
 * a BackgroundWorker that copies sessions from the PMDataManager singleton into a new collection.
 * The completion handler then binds the grid, stamps each item with the current sort type and
 * sorts. On Loaded, the saved sort choice is read from the property store and pushed into the
 * combo box. The combo box's change handler re-stamps the items, saves the choice, re-sorts and
 * raises notifications for the bound headers and averages.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections.ObjectModel;
using PCAnalyzerUI.Classes;
using System.Windows;
using PCAnalyzerUI;
using System.Diagnostics;

namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for StartupShutdownAnalysis.xaml
    /// </summary>
    public partial class StartupShutdownAnalysisControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised with no arguments every time the control becomes visible; see
        /// UserControl_IsVisibleChanged.
        /// </summary>
        public delegate void UILoadedEventHandler();
        public event UILoadedEventHandler OnUILoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached, so raising a name early is harmless.
        /// </summary>
        private void NotifyPropertyChanged(String i_strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }
        private SORT_VALUE_TYPE m_SortType;
        /// <summary>
        /// Exposes the sort type as its numeric value; the setter casts whatever uint it gets and
        /// raises no change notification.
        /// </summary>
        public uint SortType
        {
            get
            {
                return (uint)m_SortType;
            }
            set
            {
                m_SortType = (SORT_VALUE_TYPE)value;
            }
        }

        /// <summary>
        /// Set once in the constructor; it selects startup or shutdown data, header text and
        /// settings keys throughout the class.
        /// </summary>
        private PM_STATE m_DisplayState;

        /// <summary>
        /// Session count captured by LoadDataInBackground from whichever source the display state
        /// selects.
        /// </summary>
        private int m_ItemCount;

        /// <summary>
        /// Null until loading starts; it is replaced by a new collection on the worker thread and
        /// handed to the grid in BackgroundWorkCompleted.
        /// </summary>
        private ObservableCollection<SessionItem> m_SessionItems;


        /// <summary>
        /// m_DisplayState must be set before the worker starts because LoadDataInBackground
        /// branches on it. The worker starts after InitializeComponent because its completion
        /// handler uses InactiveProcessDataGrid.
        /// </summary>
        public StartupShutdownAnalysisControl(PM_STATE i_DisplayState)
        {
            m_DisplayState = i_DisplayState;

            InitializeComponent();

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(LoadDataInBackground);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorkCompleted);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after loading finishes. It applies m_SortType, which UserControl_Loaded may already
        /// have restored, to every item so each reports the matching value and header, then sorts.
        /// </summary>
        protected void BackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs oRunWorkerCompletedEventArgs )
        {
            InactiveProcessDataGrid.GridDataSource = m_SessionItems;
            foreach (SessionItem item in m_SessionItems)
            {
                item.SortType = m_SortType;
                item.NotifyPropertyChanged( "ValueColumnHeader" );
            }
            SortGrid();
        }

        private void LoadDataInBackground(object sender, DoWorkEventArgs e)
        {
            // The collection is filled here before anything is bound to it, and is attached to the
            // grid only in BackgroundWorkCompleted.
            m_SessionItems = new ObservableCollection<SessionItem>();

            if (m_DisplayState == PM_STATE.PM_STARTUP)
            {
                // ToArray takes a snapshot, so the loop walks the array rather than the manager's
                // collection.
                m_ItemCount = PMDataManager.Instance().StartupSessions.Count;
                SessionItem[] foundItems = PMDataManager.Instance().StartupSessions.ToArray<SessionItem>();
                foreach (SessionItem item in foundItems)
                {
                    m_SessionItems.Add(item);
                }
            }
            else
            {
                m_ItemCount = PMDataManager.Instance().ShutdownSessions.Count;
                SessionItem[] foundItems = PMDataManager.Instance().ShutdownSessions.ToArray<SessionItem>();
                foreach (SessionItem item in foundItems)
                {
                    m_SessionItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Queues the add on the dispatcher at Background priority, so the collection changes only
        /// on the UI thread.
        /// </summary>
        private void Dispatch(SessionItem item)
        {  
            this.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    delegate()
                    {
                        m_SessionItems.Add(item);
                    }
                )
            );
        }

        /// <summary>
        /// The setter replaces the field without notifying and without rebinding the grid.
        /// </summary>
        public ObservableCollection<SessionItem> SessionItems
        {
            get
            {
                return m_SessionItems;
                
            }
            set
            {
                m_SessionItems = value;
            }
        }

        /// <summary>
        /// Localized header text, chosen by display state through Globals.GetString.
        /// </summary>
        public string ModuleHeader
        {
            get
            {
                if (m_DisplayState == PM_STATE.PM_STARTUP)
                {
                    return Globals.GetString("IDS_STARTUP");
                }
                else
                {
                    return Globals.GetString("IDS_SHUTDOWN");
                }
            }
        }

        public string DisplayStateItemsHeader
        {
            get
            {
                if (m_DisplayState == PM_STATE.PM_STARTUP)
                {
                    return Globals.GetString("IDS_STARTED");
                }
                else
                {
                    return Globals.GetString("IDS_STOPPED");
                }
            }
        }

        /// <summary>
        /// Passes the display state to the data manager as its numeric value.
        /// </summary>
        public uint RecordCount
        {
            get
            {
                return PMDataManager.Instance().RecordCount((uint)m_DisplayState);
            }
        }
        public string StartupTimestamp
        {
            get
            {
                if (m_DisplayState == PM_STATE.PM_STARTUP)
                {
                    return PMDataManager.Instance().StartupTimestamp;
                }
                else
                {
                    return PMDataManager.Instance().ShutdownTimestamp;
                    
                }
            }
        }

        /// <summary>
        /// Picks the average for the current state and sort type. Any sort type other than CPU or
        /// memory, including disk, falls through to the IO average. The UI re-reads it when the
        /// selection handler raises AverageUtilization.
        /// </summary>
        public UInt64 AverageUtilization
        {
            get
            {
                if (m_DisplayState == PM_STATE.PM_STARTUP)
                {
                    if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                    {
                        return PMDataManager.Instance().AverageStartupCPUUtilization;
                    }
                    else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                    {
                        return PMDataManager.Instance().AverageStartupMemoryUtilization;
                    }
                    else
                    {
                        return PMDataManager.Instance().AverageStartupIOUtilization;
                    }
                }
                else
                {
                    if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                    {
                        return PMDataManager.Instance().AverageShutdownCPUUtilization;
                    }
                    else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                    {
                        return PMDataManager.Instance().AverageShutdownMemoryUtilization;
                    }
                    else
                    {
                        return PMDataManager.Instance().AverageShutdownIOUtilization;
                    }
                }
            }
        }
        /// <summary>
        /// Same mapping as SortSizeKey: CPU, memory, and disk IO for anything else.
        /// </summary>
        public string SortTypeString
        {
            get
            {
                if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                {
                    return Globals.GetString("IDS_CPU");
                }
                else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                {
                    return Globals.GetString("IDS_MEMORY");
                }
                else
                {
                    return Globals.GetString("IDS_DISKIO");
                }
            }
        }
            
        /// <summary>
        /// Sorts the default view of the grid's source descending on each item's SortTypeValue, so
        /// the largest usage for the chosen metric comes first. Refresh reapplies the sort after
        /// the items' SortType has changed.
        /// </summary>
        private void SortGrid()
        {
                ICollectionView view = CollectionViewSource.GetDefaultView(InactiveProcessDataGrid.GridDataSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("SortTypeValue", ListSortDirection.Descending));
                view.Refresh();

            // These are raised on the control itself; the items get their own ValueColumnHeader
            // notification from the callers.
            NotifyPropertyChanged("ValueColumnHeader");
            NotifyPropertyChanged("SortTypeString");
            NotifyPropertyChanged("SortTypeValue");
        }

        /// <summary>
        /// Restores the saved sort choice for the current state. uiSortTypeForLoad starts at 0, and
        /// that value is used if GetDWORD leaves it unchanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            PropMgrProxy.CPropMgrProxy oPropMgrProxy = new PropMgrProxy.CPropMgrProxy();
            oPropMgrProxy.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 0);
            UInt32 uiSortTypeForLoad = 0;
            if (m_DisplayState == PM_STATE.PM_STARTUP)
            {
                oPropMgrProxy.GetDWORD("StartupSortSelection", ref uiSortTypeForLoad);
            }
            else
            {
                oPropMgrProxy.GetDWORD("ShutdownSortSelection", ref uiSortTypeForLoad);
            }
            // Set before SelectedIndex changes, so the selection handler, and
            // BackgroundWorkCompleted if loading finishes later, both use the restored type.
            this.m_SortType = (SORT_VALUE_TYPE)uiSortTypeForLoad;
            oPropMgrProxy.Dispose();
            
            // The stored number is used directly as the combo index. If it equals the current
            // index, no SelectionChanged fires and the grid keeps the type set above.
            ComboBoxSortType.SelectedIndex = (int)uiSortTypeForLoad;        
        }

        private void StartupCommanderHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Launches StartupCommander.exe from the application's base directory; Process.Start
            // throws if the file cannot be started.
            Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartupCommander.exe"));
        }

        private void ComboBoxSortType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            const string STARTUP_KEY = "StartupSortSelection";
            const string SHUTDOWN_KEY = "ShutdownSortSelection"; 
            
            // SelectionChanged can fire while InitializeComponent is still building the tree,
            // before the grid field is assigned; returning then avoids a null reference.
            if (InactiveProcessDataGrid == null)
            {
                return;
            }
            
            SORT_VALUE_TYPE uiSortType= SORT_VALUE_TYPE.SVT_CPU;
            
            // Combo order is CPU, disk, memory; any other index, such as -1 when nothing is
            // selected, keeps CPU.
            switch( ComboBoxSortType.SelectedIndex )
            {
                case 0:
                    uiSortType = SORT_VALUE_TYPE.SVT_CPU;
                    break;
                case 1:
                    uiSortType = SORT_VALUE_TYPE.SVT_DISK;                 
                    break;
                case 2:
                    uiSortType = SORT_VALUE_TYPE.SVT_MEMORY;
                    break;
            }

            // Data has not finished loading. Returning here leaves m_SortType and the stored
            // setting unchanged, and BackgroundWorkCompleted later applies whatever m_SortType
            // holds.
            if (InactiveProcessDataGrid.GridDataSource == null)
            {   
                return;
            }
                      
            // After loading, the grid's source is m_SessionItems; each item gets the new type and
            // raises its header notification.
            foreach (SessionItem item in InactiveProcessDataGrid.GridDataSource)
            {
                item.SortType = uiSortType;
                item.NotifyPropertyChanged( "ValueColumnHeader" ); 
            }

            m_SortType = uiSortType;
            
            // Saves the choice under a separate key per display state, so startup and shutdown
            // views remember their own sort types; the proxy is opened and disposed on every
            // change.
            PropMgrProxy.CPropMgrProxy oPropMgrProxy = new PropMgrProxy.CPropMgrProxy();
            oPropMgrProxy.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 0);
            if (m_DisplayState == PM_STATE.PM_STARTUP)
            {
                oPropMgrProxy.SetDWORD(STARTUP_KEY, (uint)m_SortType);
            }
            else
            {
                oPropMgrProxy.SetDWORD(SHUTDOWN_KEY, (uint)m_SortType);
            }
            
            oPropMgrProxy.Dispose();      

            // Sorting comes after the items are updated so that SortTypeValue already reflects the
            // new metric.
            SortGrid();

            // SortType and AverageUtilization both derive from m_SortType, so bindings must
            // re-read them.
            NotifyPropertyChanged("SortType");
            NotifyPropertyChanged("AverageUtilization");
        }

        /// <summary>
        /// Returns the same text as SortTypeString.
        /// </summary>
        public string SortSizeKey
        {
            get
            {
                if (m_SortType == SORT_VALUE_TYPE.SVT_CPU)
                {
                    return Globals.GetString("IDS_CPU");
                }
                else if (m_SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                {
                    return Globals.GetString("IDS_MEMORY");
                }
                else
                {
                    return Globals.GetString("IDS_DISKIO");
                }
            }
        }

        /// <summary>
        /// Fires OnUILoaded every time the control turns visible, not just once; the cast assumes
        /// the handler is attached to this control type.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((StartupShutdownAnalysisControl)sender).Visibility == Visibility.Visible)
            {
                if (OnUILoaded != null)
                {
                    OnUILoaded();
                }
            }
        }
    }
}

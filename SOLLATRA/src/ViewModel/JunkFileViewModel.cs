/*
 * Drives the junk-file scan and clean as a WPF view model over a COM cleaning engine, shared
 * through one lazily created instance. Scan and Clean load the engine on first use, register this
 * object as its progress sink, build SelectedActions from the selected JunkAction entries and call
 * QuickClean; the engine then reports back through ProgressReset, ProgressUpdate and
 * ProgressComplete. A scan submits every selected category in one QuickClean call, while a clean
 * submits one category at a time and ProgressComplete starts the next until the queue is used up.
 * JunkModelState decides how each callback is read, and a timer meanwhile nudges ProgressPercent
 * forward between engine reports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using SOLLATRA.Utilities;
using SOLLATRA.Controls;
using FILECLEANLib;
using Timer = System.Timers.Timer;
using System.ComponentModel;
using SOLLATRA.Properties;

namespace SOLLATRA.ViewModel
{
    /// <summary>
    /// Implements IMXPSink so the engine object created in Load can call back into it; most setters
    /// below raise PropertyChanged for WPF bindings.
    /// </summary>
    public class JunkFileViewModel : IUserTask,INotifyPropertyChanged, IMXPSink
    {
        /// <summary>
        /// Timer intervals in milliseconds used by OnTimer to slow the simulated progress as it
        /// climbs: 500 ms below 50 percent, 3 s below 75, 5 s below 90 and 100 s below 98.
        /// </summary>
        private const double HalfSecond = 500;
        private const double ThreeSecond = 3000;
        private const double FiveSecond = 5000;
        private const double HundredSeconds = 100000;
        private const string MethodClean = "Clean All Junk Files";
        private const string MethodExplore = "Choose Categories";

        #region public enum

        /// <summary>
        /// Bit flags sent to the engine: a scan ORs the selected ones into one mask, a clean sends
        /// them one at a time, and ProgressUpdate casts the engine's lProgress back to this type to
        /// find the matching action.
        /// </summary>
        [Flags]
        public enum CleanCategories
        {
            CleanRecycleBin = 0x0001, // Empties your trash can or recycle bin
            CleanWebCache = 0x0002, // Deletes your Internet browser cache
            CleanWebHistory = 0x0004, // Deletes your Internet browser history
            CleanLostcluster = 0x0008, //Cleans Lost Cluster
            CleanGids = 0x0010, // Cleans Computer Corrupted *.GID Files
            CleanLnks = 0x0020, // Cleans Broken Shortcut Links *.LNK Files
            CleanTmps = 0x0040, // Cleans Junk  *.TMP files
            CleanBaks = 0x0080, // Cleans Junk *.BAK files
            CleanOlds = 0x0100, // Cleans Junk *.OLD files
            CleanTmpFolders = 0x0200, //Cleans temporary folders
            CleanDeleteBin = 0x0400, // Shift_del deleted files
            CleanWinTempFiles = 0x0800, //Cleans Temporary files in windows folder
            CleanUserTempFiles = 0x1000, //Cleans Temporary files in user folder
            CleanThumbnails = 0x2000,       // Deletes Thumbnails
            CleanUpdates = 0x4000,          // Deletes Unused Updates
            CleanLogs = 0x8000,             // Deletes Log File
            CleanPrefetch = 0x10000,         // Cleans Unused PreFetch
            /// <summary>
            /// CleanAll sets only the bits 0x0001 through 0x0400, so it leaves out
            /// CleanWinTempFiles and every category after it.
            /// </summary>
            CleanAll = 0x07ff
        }

        /// <summary>
        /// Per-action status shown in the list; CurrentTask, ProgressUpdate and
        /// ChangeNextActionState move each action between Waiting, Working and Done.
        /// </summary>
        public enum ActionState
        {
            Waiting,
            Working,
            Done
        }

        /// <summary>
        /// Phase of the whole task; the engine callbacks read it to tell scan reports from clean
        /// reports, so it is set before QuickClean is called.
        /// </summary>
        public enum JunkTaskState
        {
            Ready,
            Scanning,
            ScanFinish,
            Cleaning,
            CleanFinish
        }

        #endregion

        #region for TasK

        /// <summary>
        /// Summary texts built in ProgressUpdate from the running totals; their setters notify
        /// bindings.
        /// </summary>
        private string _scanResultSummary;
        private string _cleanResultSummary;
        private UserTaskState _state;
        public string TaskName
        {
            get
            {
                return "Junk Files Search";
            }
        }
        public string TaskDescription
        {
            get
            {
                return "Scan for temporary and other unecessary files";
            }
        }
        public string ScanResultSummary
        {
            get { return _scanResultSummary; }
            set
            {
                _scanResultSummary = value;
                OnPropertyChanged("ScanResultSummary");
            }
        }
        public string CleanResultSummary
        {
            get { return _cleanResultSummary; }
            set
            {
                _cleanResultSummary = value;
                OnPropertyChanged("CleanResultSummary");
            }
        }
        
        /// <summary>
        /// Only a real change raises notifications; ButtonCleanVisiblity is raised too because it
        /// depends on the Canceled state.
        /// </summary>
        public UserTaskState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;

                _state = value;
                OnPropertyChanged("State");
                OnPropertyChanged("ButtonCleanVisiblity");
            }
        }
        /// <summary>
        /// Stored without change notification, so bindings are not told of updates.
        /// </summary>
        private ScanMode _taskScanMode;
        public ScanMode TaskScanMode
        {
            get { return _taskScanMode; }
            set { _taskScanMode = value; }
        }

        /// <summary>
        /// Chooses which of the two selection collections SelectedActions returns; it has to be set
        /// before any method that fills or reads SelectedActions.
        /// </summary>
        private bool _IsOverView;
        public void SetOverViewMode(bool IsOverView)
        {
            _IsOverView = IsOverView;
        }

        /// <summary>
        /// Puts the model into overview mode and rebuilds the overview selection from a fixed set
        /// of six categories, clearing every action's counts and summaries; the normal-mode
        /// collection is left as it was. IsSelected is overwritten on the shared JunkAction
        /// objects, so a later GetSelectedActions in either mode sees these defaults.
        /// </summary>
        public void SetDefaultScanSetting()
        {
            SetOverViewMode(true);
            SelectedActions.Clear();
            for (int i = 0; i < JunkActions.Count; i++)
            {
                JunkActions[i].ClearData();
                // These six categories form the default overview selection; all others are
                // deselected.
                if (JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanWinTempFiles ||
                    JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanUserTempFiles ||
                    JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanThumbnails ||
                    JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanLostcluster ||
                    JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanGids ||
                    JunkActions[i].Category == JunkFileViewModel.CleanCategories.CleanUpdates)
                {
                    JunkActions[i].IsSelected = true;
                    SelectedActions.Add(JunkActions[i]);
                }
                else
                    JunkActions[i].IsSelected = false;
            }
        }

        /// <summary>
        /// Starts a scan. When coming from Ready, the JunkModelState setter already rebuilds
        /// SelectedActions, and GetSelectedActions below rebuilds it again and yields the mask. For
        /// example, with only the Windows and user temp categories selected the mask is 0x0800 |
        /// 0x1000 = 0x1800, all sent to the engine in one QuickClean call; results arrive later
        /// through ProgressUpdate.
        /// </summary>
        public void Scan()
        {
            JunkModelState = JunkTaskState.Scanning;
            State = UserTaskState.Running;
            // The engine is created and the sink registered on first use, since the callbacks and
            // the calls below need _fClean.
            if (!_initialized)
                Load();
            // Resets counts and summaries of the actions from the previous selection before the
            // list is rebuilt.
            ClearSelectedActions();
            var selectActions = GetSelectedActions();
            if (TaskEvent != null)
                TaskEvent(this, new TaskEventArgs(UserTaskState.Running));
            IsRunning = true;
            // The option is set just before QuickClean; Clean sets 0x0002 at the same point
            // instead.
            _fClean.SetQuickCleanOption(0x0001);
            _fClean.QuickClean((uint)selectActions);
            // Reads the first selected action, so at least one action has to be selected when Scan
            // runs.
            CurrentActionScanSummary = SelectedActions[0].Description;
            // The timer starts after QuickClean returns and then advances ProgressPercent on its
            // own until ProgressComplete stops it.
            _timer.Start();
        }

        /// <summary>
        /// Stops the engine and the timer, then tells listeners the task was canceled; State itself
        /// is not changed here.
        /// </summary>
        public void StopScan()
        {
            Stop();
            if (TaskEvent != null)
                TaskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
        }

        public event TaskEventHandler TaskEvent;

        #endregion for TASK

        /// <summary>
        /// Lazily creates the single shared instance; the private constructor also stores itself in
        /// _thisVM.
        /// </summary>
        public static JunkFileViewModel JunkFileVM
        {
            get
            {
                if (_thisVM == null)
                    _thisVM = new JunkFileViewModel();
                return _thisVM;
            }
        }

        /// <summary>
        /// Every category the UI offers, in display order; filled once by the constructor.
        /// </summary>
        private readonly ObservableCollection<JunkAction> _junkActions = new ObservableCollection<JunkAction>();
        public ObservableCollection<JunkAction> JunkActions
        {
            get
            {
                return _junkActions;
            }
        }

        /// <summary>
        /// Separate selection lists for overview and normal mode; the JunkAction objects are
        /// shared, only list membership differs.
        /// </summary>
        private ObservableCollection<JunkAction> _selectedActionsOverview = new ObservableCollection<JunkAction>();
        private ObservableCollection<JunkAction> _selectedActionsNormal = new ObservableCollection<JunkAction>();
        public ObservableCollection<JunkAction> SelectedActions
        {
            get
            {
                if (_IsOverView)return _selectedActionsOverview;
                return _selectedActionsNormal;
            }
        }
        
        private JunkTaskState _junkModelState;
        public JunkTaskState JunkModelState
        {
            get
            {
                return _junkModelState;
            }

            // Moving from Ready to Scanning rebuilds SelectedActions from IsSelected before the
            // new state is announced.
            set
            {
                if (_junkModelState == JunkTaskState.Ready && value == JunkTaskState.Scanning)
                {
                    GetSelectedActions();
                }
                
                _junkModelState = value;
                OnPropertyChanged("JunkModelState");
            }
        }

        private bool _isRunning;
        public bool IsRunning 
        {
            get 
            { 
                return _isRunning; 
            }

            set
            {
                if (_isRunning == value)
                    return;

                _isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }
        
        private bool _isCleaned;
        public bool IsCleaned
        {
            get 
            { 
                return _isCleaned;  
            }

            set
            {
                _isCleaned = value;
                OnPropertyChanged("IsCleaned");
                OnPropertyChanged("ButtonCleanVisiblity");
            }
        }

        /// <summary>
        /// Hidden once the task is canceled or a clean has finished; both State and IsCleaned raise
        /// its change event.
        /// </summary>
        public Visibility ButtonCleanVisiblity
        {
            get
            {
                return State == UserTaskState.Canceled || IsCleaned ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private CleanCategories _currentTask;
        public CleanCategories CurrentTask 
        {
            get { return _currentTask; }

            // Walks SelectedActions in order: each action before the one whose category equals the
            // new task is marked Done, the matching one is set to Waiting and the loop stops. With
            // selections A, B, C and task B, A becomes Done and B Waiting while C is untouched; if
            // no action matches, all are marked Done. ProgressUpdate then raises the matching
            // action to Working or Done.
            private set
            {
                if (_currentTask == value)
                    return;

                _currentTask = value;
                OnPropertyChanged("CurrentTask");

                foreach (var action in SelectedActions)
                {
                    if (action.Category != _currentTask)
                    {
                        action.State = ActionState.Done;
                    }
                    else if (action.Category == _currentTask)
                    {
                        action.State = ActionState.Waiting;
                        break;
                    }
                }
            }
        }

        private string _processMessage = string.Empty;
        public string ProcessMessage 
        {
            get 
            {
                return _processMessage;
            }

            set
            {
                _processMessage = value;
                OnPropertyChanged("ProcessMessage");
            }
        }

        /// <summary>
        /// Totals across the selected actions, resummed by ProgressUpdate after each category;
        /// ProgressReset sets the counts back to 0.
        /// </summary>
        private uint _cleanedCount;
        public uint CleanedCount 
        { 
            get 
            { 
                return _cleanedCount; 
            }

            set 
            {
                _cleanedCount = value; 
                OnPropertyChanged("CleanedCount"); 
            }
        }

        private ulong _cleanedSize;
        public ulong CleanedSize 
        { 
            get 
            { 
                return _cleanedSize; 
            }

            set 
            {
                _cleanedSize = value;
                OnPropertyChanged("CleanedSize"); 
            }
        }

        private ulong _foundCount;
        public ulong FoundCount 
        { 
            get 
            { 
                return _foundCount; 
            }

            set 
            {
                _foundCount = value;
                OnPropertyChanged("FoundCount"); 
            }
        }

        private ulong _foundSize;
        public ulong FoundSize 
        { 
            get 
            { 
                return _foundSize; 
            }

            set 
            {
                _foundSize = value; 
                OnPropertyChanged("FoundSize"); 
            }
        }

        /// <summary>
        /// Computed from state, not from the stored field: in Ready, Scanning or ScanFinish it is
        /// Success only when nothing was found, after CleanFinish it is always Success, and in
        /// every other case, Cleaning included, it is Error.
        /// </summary>
        private string _resultSeverity = "Normal";
        public string ResultSeverity
        {
            get
            {
                if (JunkModelState == JunkTaskState.Ready
                    || JunkModelState == JunkTaskState.Scanning
                    || JunkModelState == JunkTaskState.ScanFinish
                    )
                {
                    if (FoundCount == 0)
                        return "Success";
                }
                else if (JunkModelState == JunkTaskState.CleanFinish)
                {
                    return "Success";
                }

                return "Error";
            }

            set
            {
                _resultSeverity = value;
                OnPropertyChanged("ResultSeverity");
            }
        }
        
        private double _progressPercent;
        public double ProgressPercent
        {
            get 
            { 
                return _progressPercent; 
            }

            // Raises a change only when the value differs, since OnTimer and ProgressComplete
            // write it often.
            set
            {
                if (_progressPercent != value)
                {
                    _progressPercent = value;
                    OnPropertyChanged("ProgressPercent");
                }
            }
        }

        /// <summary>
        /// Set to the localized cleaning text when Clean starts.
        /// </summary>
        private string _cleanButtonText;
        public string CleanButtonText
        {
            get 
            { 
                return _cleanButtonText;  
            }

            set
            {
                _cleanButtonText = value;
                OnPropertyChanged("CleanButtonText");
            }
        }

        /// <summary>
        /// Description of the action now being scanned; set by Scan and ChangeNextActionState.
        /// </summary>
        private string _currentActionScanSummary = string.Empty;
        public string CurrentActionScanSummary
        {
            get { return _currentActionScanSummary; }

            set
            {
                _currentActionScanSummary = value;
                OnPropertyChanged("CurrentActionScanSummary");
            }
        }

        private Visibility _sectionVisibility;
        public Visibility SectionVisibility
        {
            get
            {
                return _sectionVisibility;
            }
            set
            {
                _sectionVisibility = value;
                OnPropertyChanged("SectionVisibility");
            }
        }

        /// <summary>
        /// Remaining clean tasks, counted down by ProgressComplete; bindings are not notified.
        /// </summary>
        private int _cleanTaskCount;
        public int CleanTaskCount
        {
            get
            {
                return _cleanTaskCount;
            }
            set
            {
                _cleanTaskCount = value;
            }
        }

        /// <summary>
        /// Categories to clean, in engine order, built by InitCleanTask and indexed by
        /// ProgressComplete to pick the next one; created on first read.
        /// </summary>
        private List<CleanCategories> _listCleanTask;
        public List<CleanCategories> ListCleanTask
        {
            get
            {
                if (_listCleanTask == null)
                {
                    _listCleanTask = new List<CleanCategories>();
                }
                return _listCleanTask;
            }
            set
            {
                _listCleanTask = value;
            }
        }

        /// <summary>
        /// _initialized marks that Load ran; _dwCookie is the connection-point cookie that Unadvise
        /// needs.
        /// </summary>
        private bool _initialized;
        private FClean _fClean;
        private int _dwCookie;

        private static JunkFileViewModel _thisVM;

        /// <summary>
        /// Builds the thirteen actions in display order, each taking its selected flag from saved
        /// settings in JunkAction's constructor, then creates the half-second progress timer. The
        /// timer is only started later by Scan and Clean.
        /// </summary>
        private JunkFileViewModel()
        {
            _junkActions.Add(new JunkAction(CleanCategories.CleanWinTempFiles, Properties.Resources.IDS_TEXT_JunkAction_Des_WinTempFiles));
            _junkActions.Add(new JunkAction(CleanCategories.CleanUserTempFiles, Properties.Resources.IDS_TEXT_JunkAction_Des_UserTempFiles));
            _junkActions.Add(new JunkAction(CleanCategories.CleanUpdates, Properties.Resources.IDS_TEXT_JunkAction_Des_UnusedUpdates));
            _junkActions.Add(new JunkAction(CleanCategories.CleanLogs, Properties.Resources.IDS_TEXT_JunkAction_Des_Logs));
            _junkActions.Add(new JunkAction(CleanCategories.CleanPrefetch, Properties.Resources.IDS_TEXT_JunkAction_Des_Prefetch));
            _junkActions.Add(new JunkAction(CleanCategories.CleanRecycleBin, Properties.Resources.IDS_TEXT_JunkAction_Des_RecycleBin));
            _junkActions.Add(new JunkAction(CleanCategories.CleanThumbnails, Properties.Resources.IDS_TEXT_JunkAction_Des_Thumbnails));
            _junkActions.Add(new JunkAction(CleanCategories.CleanLostcluster, Properties.Resources.IDS_TEXT_JunkAction_Des_Lostcluster));
            _junkActions.Add(new JunkAction(CleanCategories.CleanGids, Properties.Resources.IDS_TEXT_JunkAction_Des_Gid));
            _junkActions.Add(new JunkAction(CleanCategories.CleanTmps, Properties.Resources.IDS_TEXT_JunkAction_Des_Tmp));
            _junkActions.Add(new JunkAction(CleanCategories.CleanBaks, Properties.Resources.IDS_TEXT_JunkAction_Des_Bak));
            _junkActions.Add(new JunkAction(CleanCategories.CleanOlds, Properties.Resources.IDS_TEXT_JunkAction_Des_Old));
            _junkActions.Add(new JunkAction(CleanCategories.CleanTmpFolders, Properties.Resources.IDS_TEXT_JunkAction_Des_TmpFolder));

            State = UserTaskState.Waiting;
            _thisVM = this;
            _timer = new Timer(HalfSecond);
            _timer.Elapsed += OnTimer;
        }

        /// <summary>
        /// Unregisters the sink only if Load ran, since _fClean and the cookie exist only then.
        /// </summary>
        ~JunkFileViewModel()
        {
            if (_initialized)
                Unload();
        }

        /// <summary>
        /// Creates the engine object from its CLSID, initializes it, then subscribes this object to
        /// its IMXPSink connection point so the engine's progress calls reach the handlers below.
        /// </summary>
        private void Load()
        {
            _fClean = (FClean)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("C38CBBA0-21B3-11D2-A993-006008C1C093")));
            _fClean.InitDrano();
            _initialized = true;

            // Advise comes after InitDrano; the returned cookie is kept for Unadvise.
            Advise(_fClean, this, typeof(IMXPSink).GUID, out _dwCookie);
        }

        private void Unload()
        {
            Unadvise(_fClean, typeof(IMXPSink).GUID, _dwCookie);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread here, so OnTimer runs off the
        /// UI thread.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Number of categories in the clean run; ProgressComplete combines it with CleanTaskCount
        /// for the progress value and the next queue index.
        /// </summary>
        private int _totalCleanTaskCount;

        /// <summary>
        /// Starts a clean as a chain: InitCleanTask fills ListCleanTask with the selected
        /// categories in a fixed order, only the first is sent to the engine here, and each
        /// ProgressComplete sends the next. If this first call throws, the timer is stopped, the
        /// model falls back to ScanFinish and listeners receive Canceled.
        /// </summary>
        public void Clean()
        {
            JunkModelState = JunkTaskState.Cleaning;
            if (!_initialized)
                Load();

            // Rebuilds SelectedActions from IsSelected, which InitCleanTask then reads.
            GetSelectedActions();
            InitCleanTask();

            CleanButtonText = Properties.Resources.ResourceManager.GetString("IDS_WEB_Cleaning");
            if (TaskEvent != null)
                TaskEvent(this, new TaskEventArgs(UserTaskState.Running));
            try
            {
                IsRunning = true;
                ProgressPercent = 0;
                _fClean.SetQuickCleanOption(0x0002);
                // Only the first category is submitted; with nothing selected ListCleanTask is
                // empty, indexing it throws, and the catch turns that into a cancel.
                _fClean.QuickClean((uint)ListCleanTask[0]);
                _timer.Start();
            }
            catch (Exception)
            {
                _timer.Stop();
                IsRunning = false;
                JunkModelState = JunkTaskState.ScanFinish;
                if (TaskEvent != null)
                    TaskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
            }
        }

        /// <summary>
        /// Loads the engine if needed so StopDrano has a target, calls it only while running, and
        /// stops the timer in every case.
        /// </summary>
        public void Stop()
        {
            if (!_initialized)
                Load();

            if (IsRunning)
            {
                _fClean.StopDrano();
                IsRunning = false;
            }
            _timer.Stop();
        }

        /// <summary>
        /// Finds the position of action in SelectedActions by matching Description and marks the
        /// action after it with the given state and a Scanning... summary. If action is last, or
        /// not found so i ends at Count, nothing changes; with three actions and a match at index
        /// 1, index 2 is updated.
        /// </summary>
        private void ChangeNextActionState(JunkAction action, ActionState state)
        {
            int i = 0;
            foreach (JunkAction item in SelectedActions)
            {
                if (item.Description == action.Description)
                    break;
                i++;
            }
            if (i + 1 < SelectedActions.Count)
            {
                SelectedActions[i + 1].State = state;
                SelectedActions[i + 1].ScanSummary = "Scanning...";
                CurrentActionScanSummary = SelectedActions[i + 1].Description;
            }
        }

        public void InitActions()
        {
            foreach (var action in JunkActions)
            {
                // A bitwise AND above zero means the category's bit is set in the saved mask.
                action.IsSelected = (action.Category & (CleanCategories)(SettingsVM.VM.SavedCleanCategories)) > 0;
            }
        }

        /// <summary>
        /// Registers oSink with the engine's connection point for the given interface GUID; the
        /// cookie identifies this registration for Unadvise.
        /// </summary>
        private static void Advise(object oEngine, object oSink, Guid guid, out int dwCookie)
        {
            var engineConPointCont = oEngine as IConnectionPointContainer;
            IConnectionPoint engineConPoint;

            engineConPointCont.FindConnectionPoint(ref guid, out engineConPoint);
            engineConPoint.Advise(oSink, out dwCookie);
        }

        /// <summary>
        /// Looks up the same connection point and removes the registration named by the cookie.
        /// </summary>
        private static void Unadvise(object oEngine, Guid guid, int dwCookie)
        {
            var engineConPointCont = oEngine as IConnectionPointContainer;
            IConnectionPoint engineConPoint;

            engineConPointCont.FindConnectionPoint(ref guid, out engineConPoint);
            engineConPoint.Unadvise(dwCookie);
        }

        /// <summary>
        /// Simulated progress: each tick adds one percent and the interval lengthens as it climbs.
        /// From 0, reaching 50 takes 50 ticks of 0.5 s, about 25 s; 50 to 75 takes 25 ticks of 3 s;
        /// 75 to 90 takes 15 ticks of 5 s; 90 to 98 takes 8 ticks of 100 s. At 98 or more the timer
        /// stops, yet that tick still adds one.
        /// </summary>
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            if (ProgressPercent < 50)
            {
                // Setting Interval on a running System.Timers.Timer restarts its countdown, so it
                // is only written when the band changes.
                if (_timer.Interval != HalfSecond)
                    _timer.Interval = HalfSecond;
            }
            else if (ProgressPercent < 75)
            {
                if (_timer.Interval != ThreeSecond)
                    _timer.Interval = ThreeSecond;
            }
            else if (ProgressPercent < 90)
            {
                if (_timer.Interval != FiveSecond)
                    _timer.Interval = FiveSecond;
            }
            else if (ProgressPercent < 98)
            {
                if (_timer.Interval != HundredSeconds)
                    _timer.Interval = HundredSeconds;
            }
            else
                _timer.Stop();

            ProgressPercent = ProgressPercent + 1;
        }

        /// <summary>
        /// Resets the actions now in SelectedActions, the previous selection, before Scan rebuilds
        /// the list.
        /// </summary>
        private void ClearSelectedActions()
        {
            foreach (var action in SelectedActions)
            {
                action.ClearData();
            }
        }

        /// <summary>
        /// Rebuilds SelectedActions in JunkActions order from the actions whose IsSelected is set
        /// and returns their categories ORed together; with nothing selected the list is empty and
        /// the result is 0.
        /// </summary>
        public CleanCategories GetSelectedActions()
        {
            CleanCategories result = 0;
            SelectedActions.Clear();
            int i = 0;
            foreach (var action in JunkActions)
            {
                if (action.IsSelected)
                {
                    result |= action.Category;
                    SelectedActions.Add(action);
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Orders the clean queue by the fixed list below, the same order as the constructor,
        /// keeping only categories present in SelectedActions. Each kept action is marked Working
        /// and its CleanedSummary takes the scan summary. Total and remaining counts both start at
        /// the queue length, so four selections give 4 and 4.
        /// </summary>
        private void InitCleanTask()
        {
            List<CleanCategories> fullList = new List<CleanCategories>();
            fullList.Add(CleanCategories.CleanWinTempFiles);
            fullList.Add(CleanCategories.CleanUserTempFiles);
            fullList.Add(CleanCategories.CleanUpdates);
            fullList.Add(CleanCategories.CleanLogs);
            fullList.Add(CleanCategories.CleanPrefetch);
            fullList.Add(CleanCategories.CleanRecycleBin);
            fullList.Add(CleanCategories.CleanThumbnails);
            fullList.Add(CleanCategories.CleanLostcluster);
            fullList.Add(CleanCategories.CleanGids);
            fullList.Add(CleanCategories.CleanTmps);
            fullList.Add(CleanCategories.CleanBaks);
            fullList.Add(CleanCategories.CleanOlds);
            fullList.Add(CleanCategories.CleanTmpFolders);
            ListCleanTask.Clear();
            foreach (var item in fullList)
            {
                foreach (var action in SelectedActions)
                {
                    if (item == action.Category)
                    {
                        action.State = ActionState.Working;
                        action.CleanedSummary = action.ScanSummary;
                        ListCleanTask.Add(item);
                        break;
                    }
                }
            }
            _totalCleanTaskCount = ListCleanTask.Count();
            CleanTaskCount = _totalCleanTaskCount;
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the calling thread, which may be the engine's or the timer's.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Implementation of IMXPSink

        /// <summary>
        /// Engine callback at the start of a run: during a scan it zeroes each action's found
        /// values and shows its scan flag, during a clean it zeroes the cleaned values, and in both
        /// it shows the engine's title. In any other state it does nothing.
        /// </summary>
        public void ProgressReset(Int32 iMaxProgress, uint dwFlags, string bsPrimaryTitle)
        {
            if (JunkModelState == JunkTaskState.Scanning)
            {
                ProcessMessage = bsPrimaryTitle;
                foreach (var action in SelectedActions)
                {
                    action.FoundCount = 0;
                    action.FoundSize = 0;
                    action.AdjustActionStatusFlagOnOverview(System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed);
                }
                FoundCount = 0;
            }
            else if (JunkModelState == JunkTaskState.Cleaning)
            {
                ProcessMessage = bsPrimaryTitle;
                foreach (var action in SelectedActions)
                {
                    action.CleanedCount = 0;
                    action.CleanedSize = 0;
                }
                CleanedCount = 0;
            }
        }

        /// <summary>
        /// Engine callback per category: a positive lProgress is a category flag, dwData 0 marks
        /// its start and any other value its end. On end, the results for that category are fetched
        /// and the totals are recomputed by summing every selected action, so a repeated report
        /// replaces rather than adds.
        /// </summary>
        public void ProgressUpdate(Int32 lProgress, string bsSubTitle, uint dwData)
        {
            //lProgress : type of task
            //dwData : begin or finish

            if (JunkModelState == JunkTaskState.Scanning)
            {


                if (lProgress > 0)
                {

                    // Setting CurrentTask also updates the states of the actions listed before it.
                    CurrentTask = (CleanCategories)lProgress;

                    if (dwData == 0)
                    {
                        foreach (var action in SelectedActions.Where(action => action.Category == CurrentTask))
                        {
                            action.State = ActionState.Working;
                            action.ScanSummary = "Scanning...";
                            break;
                        }
                    }

                    else
                    {
                        uint uiFoundCount = 0;
                        ulong ulFoundSize = 0;
                        uint uiCleanedCount = 0;
                        ulong ulCleanedSize = 0;
                        // GetQuickCleanResult runs on the dispatcher thread and Invoke waits for
                        // it, so the out values are filled before the loop below reads them.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _fClean.GetQuickCleanResult((uint)CurrentTask, out uiFoundCount, out ulFoundSize, out uiCleanedCount,
                                                        out ulCleanedSize);
                        }));
                        // Only the first matching action is updated, then the next one in the list
                        // is shown as Working.
                        foreach (var action in SelectedActions.Where(action => CurrentTask == action.Category))
                        {
                            action.State = ActionState.Done;
                            action.FoundCount = uiFoundCount;
                            action.FoundSize = ulFoundSize;
                            action.ScanSummary = string.Format(Properties.Resources.IDS_JUNK_ACTION_SCANSUMMARY_FORMAT, uiFoundCount);
                            ChangeNextActionState(action, ActionState.Working);
                            break;
                        }
                        // Resummed over all selected actions; actions with 3 and 5 files give a
                        // FoundCount of 8.
                        FoundCount = SelectedActions.Aggregate<JunkAction, uint>(0, (current, action) => current + action.FoundCount);
                        FoundSize = SelectedActions.Aggregate<JunkAction, ulong>(0, (current, action) => current + action.FoundSize);

                        ScanResultSummary = string.Format(Properties.Resources.IDS_TEXT_SCANRESULTSUMMARY_JUNKFORMAT, FoundSize.FormatBytes(), FoundCount);
                    }
                }
            }
            else if (JunkModelState == JunkTaskState.Cleaning)
            {
                if (lProgress > 0)
                {
                    CurrentTask = (CleanCategories)lProgress;


                    if (dwData == 0)
                    {
                        foreach (var action in SelectedActions.Where(action => action.Category == CurrentTask))
                        {
                            action.State = ActionState.Working;
                            action.CleanedSummary = "Cleaning...";
                            action.CleanedSummary = action.ScanSummary;
                            break;
                        }
                    }
                    else
                    {
                        uint uiFoundCount = 0;
                        ulong ulFoundSize = 0;
                        uint uiCleanedCount = 0;
                        ulong ulCleanedSize = 0;
                        // Also runs on the dispatcher: fetches this category's results and, when a
                        // history entry exists, adds the cleaned bytes to it.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            _fClean.GetQuickCleanResult((uint)CurrentTask, out uiFoundCount, out ulFoundSize, out uiCleanedCount,
                                                        out ulCleanedSize);

                            if (MainViewModel.MainVM.CurrentHistory != null)
                            {
                                MainViewModel.MainVM.CurrentHistory.AddSpaceSavedByJunkFiles((long)ulCleanedSize);
                            }
                        }
                        ));



                        // The finished action shows its cleaned count in both summaries and
                        // switches its overview flag from scan to clean.
                        foreach (var action in SelectedActions.Where(action => CurrentTask == action.Category))
                        {
                            action.State = ActionState.Done;
                            action.CleanedCount = uiCleanedCount;
                            action.CleanedSize = ulCleanedSize;
                            action.CleanedSummary = string.Format("{0} Files Cleaned", uiCleanedCount);
                            action.ScanSummary = action.CleanedSummary;
                            action.AdjustActionStatusFlagOnOverview(System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible);
                            break;
                        }
                        // Cleaned totals are resummed across the selected actions after each
                        // category finishes.
                        CleanedCount = SelectedActions.Aggregate<JunkAction, uint>(0, (current, action) => current + action.CleanedCount);
                        CleanedSize = SelectedActions.Aggregate<JunkAction, ulong>(0, (current, action) => current + action.CleanedSize);

                        CleanResultSummary = string.Format("{0} in {1} Files Cleaned", CleanedSize.FormatBytes(), CleanedCount);
                    }
                }
            }

            // An lProgress of 0 carries only a status text, shown in either phase.
            if (lProgress == 0)
            {
                ProcessMessage = bsSubTitle;
            }

        }

        /// <summary>
        /// Engine callback when a QuickClean run ends. A scan finishes at once: progress goes to
        /// 100, the model moves to ScanFinish and the page is switched. A clean counts down: while
        /// categories remain it sets progress from completed work, submits the next category and
        /// returns early; only after the last one does it finish like a scan.
        /// </summary>
        public void ProgressComplete(uint dwData)
        {
            if (JunkModelState == JunkTaskState.Scanning)
            {
                ProgressPercent = 100;
                ProcessMessage = "Scanning is done.";
                _timer.Stop();
                JunkModelState = JunkTaskState.ScanFinish;
                JunkFileContainer.JFContainer.SwitchPage();
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    IsCleaned = false;
                }));
            }
            else if (JunkModelState == JunkTaskState.Cleaning)
            {
                CleanTaskCount--;
                if (CleanTaskCount == 0)
                {
                    ProgressPercent = 100;
                    ProcessMessage = "Cleaning is done.";
                    _timer.Stop();

                    JunkModelState = JunkTaskState.CleanFinish;
                    // SwitchPage is called on the callback's thread, while IsCleaned is set
                    // through the dispatcher.
                    JunkFileContainer.JFContainer.SwitchPage();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        IsCleaned = true;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Integer math: with 4 tasks and 3 left, (4 - 3) * 100 / 4 = 25; total
                        // minus remaining is also the index of the next category, here 1.
                        ProgressPercent = ((_totalCleanTaskCount - CleanTaskCount) * 100) / _totalCleanTaskCount;
                        _fClean.QuickClean((uint)ListCleanTask[_totalCleanTaskCount - CleanTaskCount]);
                    }));
                }
            }

            // Mid-clean, IsRunning stays true and no Finish is raised.
            if (JunkModelState == JunkTaskState.Cleaning)
                return;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                IsRunning = false;
            }));

            if (State != UserTaskState.Canceled)
            {
                if (TaskEvent != null)
                {
                    // Finish is raised once the scan or the whole clean completes, unless canceled.
                    TaskEvent(this, new TaskEventArgs(UserTaskState.Finish));
                }
            }
        }

        /// <summary>
        /// Answers every engine query with 0 without asking the user.
        /// </summary>
        public void QueryUser(uint dwType, uint dwFlags, string bsTitle, string bsText, out uint pdwResult)
        {
            pdwResult = 0;
        }

        /// <summary>
        /// Engine messages are ignored.
        /// </summary>
        public void MessageNotify(uint uMessage, Array lpData)
        {
        }

        /// <summary>
        /// Item reports are only written to the trace output.
        /// </summary>
        public void NewItem(uint hNewItem, uint hItemParent, uint dwCheckboxState, uint dwBitFlags, uint dwIconIndex,
            uint dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
            Trace.WriteLine(bsStr1 + " - " + bsStr2 + " - " + bsStr3);
        }

        /// <summary>
        /// Item changes are ignored.
        /// </summary>
        public void ChangeItemData(uint hItem, uint dwMask, uint dwCheckboxState, uint dwBitFlags, uint dwIconIndex,
            uint dwPriority, string bsStr1, string bsStr2, string bsStr3)
        {
        }

        #endregion

        /// <summary>
        /// One cleanable category with its selection, state and per-phase counts and summaries for
        /// the UI; its values are written by the outer view model during engine callbacks.
        /// </summary>
        public class JunkAction : INotifyPropertyChanged
        {
            private bool _isSelected;
            private ActionState _state;
            private Visibility _showScan;
            /// <summary>
            /// Overview flags: ShowClean starts collapsed, and AdjustActionStatusFlagOnOverview
            /// swaps the two after a clean.
            /// </summary>
            private Visibility _showClean = Visibility.Collapsed;
            private string _scanSummary = "Waiting";
            private string _cleanedSummary = "Waiting";
            private ulong _foundSize;
            private uint _foundCount;
            private uint _cleanedCount;
            private ulong _cleanedSize;

            /// <summary>
            /// Selected when the category's bit is set in the saved category mask.
            /// </summary>
            public JunkAction(CleanCategories category, string description)
            {
                Category = category;
                Description = description;
                IsSelected = (category & (CleanCategories)(SettingsVM.VM.SavedCleanCategories)) > 0;
                State = ActionState.Waiting;
            }

            public CleanCategories Category { get; private set; }

            public string Description { get; private set; }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }

            /// <summary>
            /// Raises only on a change.
            /// </summary>
            public ActionState State
            {
                get { return _state; }
                set
                {
                    if (_state != value)
                    {
                        _state = value;
                        OnPropertyChanged("State");
                    }
                }
            }

            public Visibility ShowScan
            {
                get { return _showScan; }
                set
                {
                    _showScan = value;
                    OnPropertyChanged("ShowScan");
                }
            }

            public Visibility ShowClean
            {
                get { return _showClean; }
                set
                {
                    _showClean = value;
                    OnPropertyChanged("ShowClean");
                }
            }

            public string ScanSummary
            {
                get { return _scanSummary; }
                set
                {
                    _scanSummary = value;
                    OnPropertyChanged("ScanSummary");
                }
            }

            public string CleanedSummary
            {
                get { return _cleanedSummary; }
                set
                {
                    _cleanedSummary = value;
                    OnPropertyChanged("CleanedSummary");
                }
            }

            public ulong FoundSize
            {
                get { return _foundSize; }
                set
                {
                    _foundSize = value;
                    OnPropertyChanged("FoundSize");
                }
            }

            public uint FoundCount
            {
                get { return _foundCount; }
                set
                {
                    _foundCount = value;
                    OnPropertyChanged("FoundCount");
                }
            }

            public uint CleanedCount
            {
                get { return _cleanedCount; }
                set
                {
                    _cleanedCount = value;
                    OnPropertyChanged("CleanedCount");
                }
            }

            public ulong CleanedSize
            {
                get { return _cleanedSize; }
                set
                {
                    _cleanedSize = value;
                    OnPropertyChanged("CleanedSize");
                }
            }

            /// <summary>
            /// Returns the action to a pre-scan condition; the summaries become empty rather than
            /// the initial Waiting text.
            /// </summary>
            public void ClearData()
            {
                CleanedSummary = string.Empty;
                ScanSummary = string.Empty;
                CleanedCount = 0;
                CleanedSize = 0;
                FoundCount = 0;
                FoundSize = 0;
                State = ActionState.Waiting;
            }

            /// <summary>
            /// Sets both visibility flags together: ProgressReset shows scan, a finished clean
            /// shows clean.
            /// </summary>
            public void AdjustActionStatusFlagOnOverview(Visibility statusScan, Visibility statusClean)
            {
                ShowScan = statusScan;
                ShowClean = statusClean;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}

/*
 * Runs the user's chosen disk scans one after another and publishes their progress, section states
 * and results to the overview page through property-change notifications. AllInOneScan builds the
 * task list from the checked sections, starts the first task and a one-second timer.
 * OnUserTaskEvent then either starts the next task, shows the results after the last one, or
 * cleans up on cancel. The timer averages each task's own progress until the total reaches 100. A
 * separate history path records space saved: CreateHistoryItem starts a record, its change events
 * update the running total, and SaveHistory stores it.
 */
using SOLLATRA.Controls;
using SOLLATRA.Data;
using SOLLATRA.Properties;
using SOLLATRA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Timers;
using System.Threading;
using Timer = System.Timers.Timer;

namespace SOLLATRA.ViewModel
{
    /// <summary>
    /// Has a private constructor, so the only instance is the one created lazily by MainVM.
    /// </summary>
    internal class MainViewModel : INotifyPropertyChanged
    {
        public enum OverviewState
        {
            Waiting,
            Scanning,
            ScanDone
        };

        #region INotifyPropertyChanged

        /// <summary>
        /// Matches the four scanning sections the constructor builds.
        /// </summary>
        public const int totalTaskNum = 4;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when nothing is bound to this object.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Ticks every 1000 ms during a scan; OnTimer recomputes the overall progress from it.
        /// </summary>
        Timer _timer;
        /// <summary>
        /// Lock object for _currentTaskIndex, which is read and written both from task events and
        /// from the timer's Elapsed handler.
        /// </summary>
        object _synObj;
        /// <summary>
        /// The checked tasks in section order, rebuilt by GetSelectedTask at the start of each
        /// scan.
        /// </summary>
        ObservableCollection<IUserTask> _tasks;
        int _currentTaskIndex;
        /// <summary>
        /// Created by CreateHistoryItem and set back to null by SaveHistory once it has been
        /// stored.
        /// </summary>
        public DBHistoryItem CurrentHistory = null;
        private static MainViewModel _mainVM;
        /// <summary>
        /// The four sections in the fixed order Large, Duplicate, Junk, Web; GetSectionID indexes
        /// into this list.
        /// </summary>
        private List<ScanningSection> _lstScanningOption;
        private List<ScanOptionsGroup> _scanOptionsGroups;
        private String _headerName;
        private long _spaceSaved;
        /// <summary>
        /// The SpaceSaved total captured when the current history item was created; the item's own
        /// savings are added on top of it.
        /// </summary>
        private long _spaceSavedBefore;
        private String _currentTaskName;
        private int _progressPercent;
        private OverviewState _state;
        private Visibility _sectionVisibilityLargeFiles;
        private Visibility _sectionVisibilityDuplicateFiles;
        private Visibility _sectionVisibilityJunkFiles;
        private Visibility _sectionVisibilityWebFiles;
        #endregion

        #region Public Properties
        public LargeFilesFinderViewModel LargeFilesFinderVM { get; private set; }
        public DuplicatesFinderViewModel DuplicatesFinderVM { get; private set; }
        public JunkFileViewModel JunkFileVM { get; private set; }
        public WebFilesViewModel WebFilesVM { get; private set; }
        public ObservableCollection<IUserTask> Tasks
        {
            get { return _tasks; }
        }
        /// <summary>
        /// Index into Tasks of the task now scanning; every read and write takes _synObj.
        /// </summary>
        public int CurrentTaskIndex
        {
            set
            {
                bool lockTaken = false;
                try
                {
                    // The ref lockTaken overload lets the finally block call Exit only when the
                    // lock was actually acquired.
                    Monitor.Enter(_synObj, ref lockTaken);
                    _currentTaskIndex = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_synObj);
                    }
                }
            }
            get
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_synObj, ref lockTaken);
                    return _currentTaskIndex;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_synObj);
                    }
                }
            }
        }

        #endregion


        #region AllinOne Scan Method

        /// <summary>
        /// Matches each checked section to its task view model by comparing its name with the
        /// resource strings. It adds that task to _tasks, links it to the section and sets the
        /// section's colour and icon. Large and duplicate sections get a blue flag; junk and web
        /// sections get a red warning.
        /// </summary>
        void GetSelectedTask()
        {
            _tasks.Clear();

            // Because this walks the sections in list order, the tasks always run Large,
            // Duplicate, Junk, Web, leaving out any that are unchecked.
            foreach (ScanningSection section in LstScanningOption)
            {
                if (section.IsChecked)
                {
                    if (section.SectionName.Equals(Resources.IDS_Task_Name_LargeFile))
                    {
                        _tasks.Add(this.LargeFilesFinderVM);
                        section.Task = LargeFilesFinderVM;
                        section.Foreground = "#006699";
                        section.IconPath = "/SOLLATRA;component/Resources/Images/flag.png";
                    }
                    else if (section.SectionName.Equals(Resources.IDS_Task_Name_Duplicate))
                    {
                        _tasks.Add(this.DuplicatesFinderVM);
                        section.Task = DuplicatesFinderVM;
                        section.Foreground = "#006699";
                        section.IconPath = "/SOLLATRA;component/Resources/Images/flag.png";
                    }
                    else if (section.SectionName.Equals(Resources.IDS_Task_Name_JunkFile))
                    {
                        _tasks.Add(this.JunkFileVM);
                        section.Task = JunkFileVM;
                        section.Foreground = "Red";
                        section.IconPath = "/SOLLATRA;component/Resources/Images/Warning.png";
                    }
                    else if (section.SectionName.Equals(Resources.IDS_Task_Name_InternetFile))
                    {
                        _tasks.Add(this.WebFilesVM);
                        section.Task = WebFilesVM;
                        section.Foreground = "Red";
                        section.IconPath = "/SOLLATRA;component/Resources/Images/Warning.png";
                    }
                }
            }
        }

        /// <summary>
        /// Returns the position of the task's section in LstScanningOption, which relies on the
        /// order set in the constructor. For example, a JunkFileViewModel gives 2.
        /// </summary>
        int GetSectionID(IUserTask task)
        {
            if (task is LargeFilesFinderViewModel)
            {
                return 0;
            }
            else if (task is DuplicatesFinderViewModel)
            {
                return 1;
            }
            else if (task is JunkFileViewModel)
            {
                return 2;
            }
            else if (task is WebFilesViewModel)
            {
                return 3;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Starts a sequential scan of the checked sections. Only the first task is started here;
        /// OnUserTaskEvent chains the rest.
        /// </summary>
        public void AllInOneScan()
        {
            // Every section is reset to Waiting, with no summary, before the selection is read, so
            // states left over from the previous scan are cleared.
            InitializeUserTask();
            GetSelectedTask();

            // With nothing checked, no task starts and the timer stays stopped.
            if (_tasks.Count > 0)
            {
                foreach (var task in Tasks)
                {
                    task.SetDefaultScanSetting();
                }
                CurrentTaskIndex = 0;
                LstScanningOption[GetSectionID(Tasks[0])].ScanResultSummary = Tasks[0].TaskName + Resources.IDS_TEXT_SCANRESULTSUMMARY_RUNNING;
                LstScanningOption[GetSectionID(Tasks[0])].State = UserTaskState.Running;
                CurrentTaskName = Tasks[0].TaskName;
                // Only the running task is subscribed here; OnUserTaskEvent subscribes each
                // following task just before starting it.
                Tasks[0].TaskEvent += OnUserTaskEvent;
                Tasks[0].SetDefaultScanSetting();
                // Marks the task as part of a combined scan rather than a standalone one.
                Tasks[0].TaskScanMode = ScanMode.AllinOne;
                Tasks[0].Scan();
                // The timer now drives the averaged progress until ProgressPercent reaches 100.
                this._timer.Start();
            }

        }

        /// <summary>
        /// Stops the running task and the progress timer; section and page updates are left to
        /// OnUserTaskEvent.
        /// </summary>
        public void StopScan()
        {
            _tasks[CurrentTaskIndex].StopScan();
            _timer.Stop();
        }
        /// <summary>
        /// Averages the tasks' own percentages and truncates the result. For example, two tasks at
        /// 100 and 33 give 133 / 2 = 66.5, which becomes 66.
        /// </summary>
        public void UpdateProgressPercent()
        {
            double total = 0;
            foreach (var task in Tasks)
            {
                total += task.ProgressPercent;
            }
            ProgressPercent = (int)(total / Tasks.Count);
        }
        /// <summary>
        /// Reacts to the running task finishing or being cancelled. On Finish it advances to the
        /// next task or shows the results. On Canceled it stops the chain and hides the remaining
        /// sections.
        /// </summary>
        private void OnUserTaskEvent(object sender, TaskEventArgs e)
        {
            if (e.TaskState == UserTaskState.Finish)
            {
                LstScanningOption[GetSectionID(sender as IUserTask)].ScanResultSummary = (sender as IUserTask).TaskName + Resources.IDS_TEXT_SCANRESULTSUMMARY_FINISHED;
                LstScanningOption[GetSectionID(sender as IUserTask)].State = UserTaskState.Finish;
                // Progress jumps to the share of finished tasks. For example, with 3 tasks,
                // finishing index 0 gives round(100 / 3) = 33, and index 1 gives round(200 / 3) =
                // 67.
                ProgressPercent = (int)Math.Round((CurrentTaskIndex + 1) * 100.0 / Tasks.Count);
                // Finds the sender's position in Tasks to decide whether it was the last one.
                for (int index = 0; index < Tasks.Count; index++)
                {
                    if (Tasks[index] == sender)
                    {
                        if (index == Tasks.Count - 1)
                        {
                            //Done all task
                            DisplayResult();
                            // Unsubscribes every task, because these view model instances are
                            // shared and reused by later scans.
                            for (int i = 0; i < Tasks.Count; i++)
                            {
                                Tasks[i].TaskEvent -= OnUserTaskEvent;
                            }
                        }
                        else
                        {
                            // Starts the next task the same way AllInOneScan starts the first:
                            // summary, Running state, name, subscription, settings, mode, then
                            // Scan.
                            CurrentTaskIndex = index + 1;
                            LstScanningOption[GetSectionID(Tasks[CurrentTaskIndex])].ScanResultSummary = Tasks[CurrentTaskIndex].TaskName + Resources.IDS_TEXT_SCANRESULTSUMMARY_RUNNING;
                            LstScanningOption[GetSectionID(Tasks[CurrentTaskIndex])].State = UserTaskState.Running;
                            CurrentTaskName = Tasks[CurrentTaskIndex].TaskName;
                            Tasks[CurrentTaskIndex].TaskEvent += OnUserTaskEvent;
                            Tasks[CurrentTaskIndex].SetDefaultScanSetting();
                            Tasks[CurrentTaskIndex].TaskScanMode = ScanMode.AllinOne;
                            Tasks[CurrentTaskIndex].Scan();
                        }
                        break;
                    }
                }

            }
            else if (e.TaskState == UserTaskState.Canceled)
            {
                // The summary is written on the sender's section, while the Canceled state goes on
                // the section of the current index.
                IUserTask task = sender as IUserTask;
                LstScanningOption[GetSectionID(task)].ScanResultSummary = task.TaskName + Resources.IDS_TEXT_SCANRESULTSUMMARY_CANCELED;
                LstScanningOption[GetSectionID(Tasks[CurrentTaskIndex])].State = UserTaskState.Canceled;
                for (int index = 0; index < Tasks.Count; index++)
                {
                    Tasks[index].TaskEvent -= OnUserTaskEvent;
                    // Tasks before the current index already finished and keep their results. The
                    // current task and the ones after it are marked cancelled and their result
                    // sections are hidden.
                    if (index >= CurrentTaskIndex)
                    {
                        Tasks[index].State = UserTaskState.Canceled;
                        Tasks[index].ScanResultSummary = Resources.IDS_OVERVIEW_TASKSTATE_CANCELED;
                        LstScanningOption[GetSectionID(Tasks[index])].State = UserTaskState.Canceled;
                        SetSectionVisibility(Tasks[index], Visibility.Hidden);
                    }
                }
                // If the first task was cancelled nothing has finished, so the page returns to the
                // start view. Otherwise it shows the results of the tasks that did finish.
                if (CurrentTaskIndex == 0)
                {
                    ReturnToStart();
                }
                else
                {
                    DisplayResult();
                }
            }
        }
        /// <summary>
        /// Any task that isn't one of the first three types falls into the last branch and sets the
        /// web files section.
        /// </summary>
        void SetSectionVisibility(IUserTask task, Visibility visible)
        {
            if (task is LargeFilesFinderViewModel)
            {
                SectionVisibilityLargeFiles = visible;
            }
            else if (task is DuplicatesFinderViewModel)
            {
                SectionVisibilityDuplicateFiles = visible;
            }
            else if (task is JunkFileViewModel)
            {
                SectionVisibilityJunkFiles = visible;
            }
            else
            {
                SectionVisibilityWebFiles = visible;
            }
        }
        /// <summary>
        /// Sets progress to 100, which also makes OnTimer stop the timer on its next tick. It then
        /// sets the state to ScanDone and switches the overview page.
        /// </summary>
        private void DisplayResult()
        {
            ProgressPercent = 100;
            WebFilesViewModel.WebFilesVM.SetForOverView();
            MainVM.SetOverviewState(MainViewModel.OverviewState.ScanDone);
            OverviewTabItem.OverviewContainer.SwitchPage();
        }
        /// <summary>
        /// Resets progress to 0 and the state to Waiting before switching the overview page.
        /// </summary>
        private void ReturnToStart()
        {
            ProgressPercent = 0;
            WebFilesViewModel.WebFilesVM.SetForOverView();
            MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);
            OverviewTabItem.OverviewContainer.SwitchPage();
        }
        /// <summary>
        /// Builds the four sections, all checked and Waiting, plus a select-all group that holds
        /// them. It also links the shared task view models, creates the timer and loads the
        /// saved-space total from history.
        /// </summary>
        private MainViewModel()
        {
            ScanOptionsGroup lstScanOptGrpBox = new ScanOptionsGroup();
            lstScanOptGrpBox.IsSelectAllVisible = true;
            lstScanOptGrpBox.IsSelected = true;
            lstScanOptGrpBox.GroupHeader = Resources.IDS_Overview_StartScan_SelectAll;

            // This order fixes the indices 0 to 3 that GetSectionID returns.
            _lstScanningOption = new List<ScanningSection>()
            {
                new ScanningSection(){ IsChecked=true, SectionName=Resources.IDS_Task_Name_LargeFile, SectionDescription=Resources.IDS_Task_Description_LargeFile, SectionProgressDescription=Resources.IDS_OVERVIEW_LARGEFILES_DESCRIPTION, State=UserTaskState.Waiting},
                new ScanningSection(){ IsChecked=true, SectionName=Resources.IDS_Task_Name_Duplicate, SectionDescription=Resources.IDS_Task_Description_Duplicate, SectionProgressDescription=Resources.IDS_OVERVIEW_DUPLICATES_DESCRIPTION, State=UserTaskState.Waiting},
                new ScanningSection(){ IsChecked=true, SectionName=Resources.IDS_Task_Name_JunkFile, SectionDescription=Resources.IDS_Task_Description_TempFile, SectionProgressDescription=Resources.IDS_OVERVIEW_JUNK_DESCRIPTION, State=UserTaskState.Waiting},
                new ScanningSection(){ IsChecked=true, SectionName=Resources.IDS_Task_Name_InternetFile, SectionDescription=Resources.IDS_Task_Description_WebFile, SectionProgressDescription=Resources.IDS_OVERVIEW_WEB_DESCRIPTION, State=UserTaskState.Waiting}
            };

            lstScanOptGrpBox.ScanSections = _lstScanningOption;

            // Goes through the lazy ScanOptionsGroups getter, so this group becomes element 0, the
            // one section_CheckChangedEvent updates.
            ScanOptionsGroups.Add(lstScanOptGrpBox);

            foreach (var item in _lstScanningOption)
            {
                // Each tick or untick of a section recomputes the group's select-all and
                // scan-enabled flags.
                item.CheckChangedEvent += new HandledEventHandler(section_CheckChangedEvent);
            }
            // Stores references to each task view model's static instance, so this class and other
            // code act on the same objects.
            this.JunkFileVM = JunkFileViewModel.JunkFileVM;
            this.LargeFilesFinderVM = LargeFilesFinderViewModel.LargeFilesVM;
            this.DuplicatesFinderVM = DuplicatesFinderViewModel.DuplicatesVM;
            this.WebFilesVM = WebFilesViewModel.WebFilesVM;
            this._timer = new Timer(1000);
            _timer.Elapsed += new ElapsedEventHandler(OnTimer);
            if (_tasks == null)
            {
                this._tasks = new ObservableCollection<IUserTask>();
            }
            HeaderName = "OverView";
            HistoryInfoCollection = new HistoryCollection();
            // The starting total comes from the history records already stored.
            SpaceSaved = HistoryInfoCollection.GetSpaceSaved();
            // The lock object is created here, so CurrentTaskIndex must not be used before
            // construction has finished.
            _synObj = new object();
            State = MainViewModel.OverviewState.Waiting;
        }

        /// <summary>
        /// Each "SpaceSavedChanged" notification adds the current item to the history collection
        /// and sets the total to the space saved before this item plus the item's running total.
        /// </summary>
        private void CurrentHistory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SpaceSavedChanged")
            {
                HistoryInfoCollection.AddHistoryItem(CurrentHistory);
                this.SpaceSaved = _spaceSavedBefore + CurrentHistory.GetSpaceSaved();
            }
        }

        /// <summary>
        /// Sets the group's select-all box only when every section is checked, and enables scanning
        /// when at least one is. For example, with sections checked as true, false, true, true,
        /// IsSelected is false and CanScanNow is true.
        /// </summary>
        private void section_CheckChangedEvent(Object sender, HandledEventArgs e)
        {
            bool isOptionCheckAll = true;
            bool canScanNow = false;
            foreach (var section in LstScanningOption)
            {
                if (!section.IsChecked)
                    isOptionCheckAll = false;
                else
                    canScanNow = true;
            }
            ScanOptionsGroups[0].IsSelected = isOptionCheckAll;
            ScanOptionsGroups[0].CanScanNow = canScanNow;
        }

        /// <summary>
        /// The Elapsed handler of System.Timers.Timer runs on a thread-pool thread, which is why
        /// CurrentTaskIndex is locked. It keeps averaging until ProgressPercent reaches 100, then
        /// stops the timer.
        /// </summary>
        private void OnTimer(Object sender, ElapsedEventArgs e)
        {
            if (ProgressPercent < 100)
            {
                UpdateProgressPercent();
            }
            else
            {
                (sender as Timer).Stop();
            }
        }
        #endregion

        /// <summary>
        /// Creates the single instance on first access and returns that same instance afterwards.
        /// </summary>
        public static MainViewModel MainVM
        {
            get
            {
                if (_mainVM == null)
                {
                    _mainVM = new MainViewModel();
                }
                return _mainVM;
            }
        }

        /// <summary>
        /// Returns an empty list instead of null if nothing has been assigned yet.
        /// </summary>
        public List<ScanningSection> LstScanningOption
        {
            get
            {
                if (_lstScanningOption == null)
                {
                    _lstScanningOption = new List<ScanningSection>();
                }
                return _lstScanningOption;
            }
            set
            {
                _lstScanningOption = value;
            }
        }
        /// <summary>
        /// Created empty on first read; the constructor adds the select-all group through this
        /// getter.
        /// </summary>
        public List<ScanOptionsGroup> ScanOptionsGroups
        {
            get
            {
                if (_scanOptionsGroups == null)
                {
                    _scanOptionsGroups = new List<ScanOptionsGroup>();
                }
                return _scanOptionsGroups;
            }
            set
            {
                _scanOptionsGroups = value;
                OnPropertyChanged("ScanOptionsGroups");
            }
        }
        /// <summary>
        /// Stored history records, used for the starting SpaceSaved total and updated as the
        /// current item changes.
        /// </summary>
        public HistoryCollection HistoryInfoCollection { get; private set; }
        public String HeaderName
        {
            get
            {
                return _headerName;
            }
            set
            {
                _headerName = value;
                OnPropertyChanged("HeaderName");
            }
        }
        public long SpaceSaved
        {
            get
            {
                return _spaceSaved;
            }
            set
            {
                _spaceSaved = value;
                OnPropertyChanged("SpaceSaved");
            }
        }
        public String CurrentTaskName
        {
            get
            {
                return _currentTaskName;
            }
            set
            {
                _currentTaskName = value;
                OnPropertyChanged("CurrentTaskName");
            }
        }
        public int ProgressPercent
        {
            get
            {
                return _progressPercent;
            }
            set
            {
                _progressPercent = value;
                OnPropertyChanged("ProgressPercent");
            }
        }
        /// <summary>
        /// This setter raises no change notification, unlike the other bound properties here.
        /// </summary>
        public OverviewState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }
        public Visibility SectionVisibilityLargeFiles
        {
            get
            {
                return _sectionVisibilityLargeFiles;
            }
            set
            {
                _sectionVisibilityLargeFiles = value;
                OnPropertyChanged("SectionVisibilityLargeFiles");
            }
        }
        public Visibility SectionVisibilityDuplicateFiles
        {
            get
            {
                return _sectionVisibilityDuplicateFiles;
            }
            set
            {
                _sectionVisibilityDuplicateFiles = value;
                OnPropertyChanged("SectionVisibilityDuplicateFiles");
            }
        }
        /// <summary>
        /// Also passes the value on to the junk files view model, so that its own section
        /// visibility stays in step.
        /// </summary>
        public Visibility SectionVisibilityJunkFiles
        {
            get
            {
                return _sectionVisibilityJunkFiles;
            }
            set
            {
                _sectionVisibilityJunkFiles = value;
                JunkFileViewModel.JunkFileVM.SectionVisibility = value;
                OnPropertyChanged("SectionVisibilityJunkFiles");
            }
        }
        public Visibility SectionVisibilityWebFiles
        {
            get
            {
                return _sectionVisibilityWebFiles;
            }
            set
            {
                _sectionVisibilityWebFiles = value;
                OnPropertyChanged("SectionVisibilityWebFiles");
            }
        }

        /// <summary>
        /// ScanDone and Waiting reach State through this method from DisplayResult and
        /// ReturnToStart.
        /// </summary>
        public void SetOverviewState(OverviewState overviewState)
        {
            State = overviewState;
        }
        /// <summary>
        /// Puts every section back to Waiting with no summary, whether or not it is checked.
        /// </summary>
        public void InitializeUserTask()
        {
            foreach (ScanningSection section in LstScanningOption)
            {
                section.State = UserTaskState.Waiting;
                section.ScanResultSummary = null;
            }
        }
        /// <summary>
        /// Starts a new record with the current time and zero counts. It saves the present total as
        /// the baseline and subscribes so later savings update SpaceSaved.
        /// </summary>
        public void CreateHistoryItem()
        {
            CurrentHistory = new DBHistoryItem(DateTime.Now, 0, 0, 0, 0);
            _spaceSavedBefore = SpaceSaved;
            CurrentHistory.PropertyChanged += CurrentHistory_PropertyChanged;
        }
        /// <summary>
        /// Writes the record to the database only when it has saved some space. It then sets
        /// CurrentHistory to null, so an item with no savings stays in place.
        /// </summary>
        public void SaveHistory()
        {
            if (this.CurrentHistory != null && this.CurrentHistory.IsSpaceSaved())
            {
                DSSDBHelper.Helper.InsertRecord(this.CurrentHistory);
                this.CurrentHistory = null;
            }
        }
        /// <summary>
        /// Empties the summaries held by the four task view models; the sections' own summaries are
        /// reset separately by InitializeUserTask.
        /// </summary>
        public void ClearAllScanResultSummary()
        {
            LargeFilesFinderVM.ScanResultSummary = "";
            DuplicatesFinderVM.ScanResultSummary = "";
            JunkFileVM.ScanResultSummary = "";
            WebFilesVM.ScanResultSummary = "";
        }
    }
}

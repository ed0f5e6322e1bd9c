/*
 * Runs duplicate and similar-file scans through one shared view model. Scan clears earlier results
 * and starts ScanMgr. A one-second timer then turns per-target counts and ScanMgr task counts into
 * ProgressPercent and ScanResultSummary. When ScanMgr raises DupScanFinishEvent, a
 * BackgroundWorker reworks DFCollection and then sets DupModelState to Finish on the UI thread,
 * which sets IsScanOver and raises TaskEvent; the rework can regroup by size, drop repeated paths
 * and identical groups, and sort groups by size. OnOneFileFound writes target counts and OnTimer
 * reads them, both under _rwLock, and ScanProgressList must be built before Scan.
 */
namespace SOLLATRA.ViewModel
{
    using System;
    using System.IO;

    using System.Text;

    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Numerics;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using System.Runtime.Serialization.Json;
    using System.Runtime.InteropServices;

    using System.Timers;

    using static SOLLATRA.ScanManager;
    using SOLLATRA.Diagnose;
    using SOLLATRA.Data;
    using SOLLATRA.EventArgsEx;
    using SOLLATRA.Utilities;

    /// <summary>
    /// Implements IUserTask for the task framework and INotifyPropertyChanged for WPF bindings; the
    /// constructor is private, so instances come only through DuplicatesVM.
    /// </summary>
    class DuplicatesFinderViewModel: IUserTask, INotifyPropertyChanged
    {
        /// <summary>
        /// Native shredding entry point with Cdecl calling convention and ANSI strings;
        /// DeleteFilesByShredder calls it with one loop and IntPtr.Zero for the progress dialog,
        /// and it ignores the returned code and the two ref outputs.
        /// </summary>
        [DllImport("MXCtxMnu.dll", CallingConvention =CallingConvention.Cdecl, SetLastError =true, CharSet = CharSet.Ansi)]
        internal static extern Int16 NukeFiles(string filename, int iNumLoops, ref int iNumFilesShredded, ref double dblBytesFreed, IntPtr pProgressDlg);

        #region Events / Delegates / Enums
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Ready is 0 and the others follow in order; setting DupModelState to Finish is what flips
        /// IsScanOver to true.
        /// </summary>
        public enum DupTaskState:int { Ready = 0, Scanning, Finish };

        public delegate void DupTaskStateChangeHandler(object sender, DupTaskState state);

        public enum FilterType
        {
            LargeFiles,
            Music,
            Images,
            Video,
            Apps,
            Documents
        }
        #endregion 

        /// <summary>
        /// Raises PropertyChanged only when something is subscribed, so calls made before any view
        /// binds are harmless no-ops.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Task Properties (Name, Description, ScanResultSummary) and Methods (Duplicates Finder)
        public string TaskName
        {
            get { return SOLLATRA.Properties.Resources.IDS_Task_Name_Duplicate; }
        }

        public string TaskDescription
        {
            get { return SOLLATRA.Properties.Resources.IDS_Task_Description_Duplicate; }
        }

        private string _scanResultSummary;

        public string ScanResultSummary
        {
            get
            {
                return _scanResultSummary;
            }

            set
            {
                _scanResultSummary = value;
                OnPropertyChanged("ScanResultSummary");
            }
        }

        /// <summary>
        /// Selects only the non-group drive target that is the system drive and clears the
        /// selection of every other non-matching target. It then rebuilds ScanProgressList with one
        /// item tied to that target, so a following Scan covers just the system drive. A group
        /// target whose path matches is neither selected nor cleared.
        /// </summary>
        public void SetDefaultScanSetting()
        {
            ScanProgressList.Clear();

            // With %SYSTEMDRIVE% expanding to C:, systemName becomes C:\, which must equal the
            // target FullPath ignoring case for the target to be chosen.
            string systemName = Environment.ExpandEnvironmentVariables("%SYSTEMDRIVE%") + "\\";

            foreach (IScanTarget target in ScanTargetList)
            {

                if (target.TargetType == (int)ScanTargetType.DRIVE && systemName.ToUpper().Equals(target.FullPath.ToUpper()))
                {
                    if (!target.IsGroup)
                    {
                        target.IsSelected = true;
                        ScanProgressItem progressItem = new ScanProgressItem();
                        progressItem.TargetName = target.Name;
                        progressItem.IsGroup = target.IsGroup;
                        progressItem.State = target.State;
                        progressItem.ScanSize = target.ScanSize;
                        progressItem.Path = target.FullPath;
                        // The item keeps a reference to the live target, because OnOneFileFound
                        // and OnTimer read and write counts through progressItem.Target.
                        progressItem.Target = target as ScanTarget;

                        ScanProgressList.Add(progressItem);
                    }
                }
                else
                {
                    target.IsSelected = false;
                }
            }
        }

        #region Binding Properties for Control ProgressPage
        /// <summary>
        /// State of DuplicatesFinderViewModel Task;
        /// </summary>
        private UserTaskState _state;
        /// <summary>
        /// Notifies only on a real change, and also notifies ButtonCleanVisiblity because that
        /// value is derived from State.
        /// </summary>
        public UserTaskState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("ButtonCleanVisiblity");
                }
            }
        }

        /// <summary>
        /// Button [Clean] visiblity
        /// </summary>
        public Visibility ButtonCleanVisiblity
        {
            // Hidden once the task is Canceled or Finish; every other state, including Running,
            // shows the button.
            get
            {
                if (State == UserTaskState.Canceled || State == UserTaskState.Finish)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }
        #endregion Binding Properties for Control ProgressPage

        private ScanMode _taskScanMode;
        /// <summary>
        /// Plain storage with no change notification and no use elsewhere in this class.
        /// </summary>
        public ScanMode TaskScanMode
        {
            get
            {
                return _taskScanMode;
            }

            set
            {
                _taskScanMode = value;
            }
        }

        /// <summary>
        /// Call order matters here. InitEVariables clears results and recreates the timer before
        /// State becomes Running, and size accounting is settled before ScanMgr starts producing
        /// files. The branch uses IsDuplicateScan, which is true only for the strict size setting;
        /// any other setting runs the similar-name scan with NameSimilarPercent.
        /// </summary>
        public void Scan()
        {
            InitEVariables();
            State = UserTaskState.Running;

            // Reads ScanProgressList, so InitScanProgressList or SetDefaultScanSetting must
            // already have filled it.
            InitScanTargetSizeAcumulateStatus();

            if (IsDuplicateScan)
            {
                ScanMgr.ScanDuplicateFiles();
            }
            else
            {
                ScanMgr.ScanSimilarFiles(NameSimilarPercent);
            }

            // Setting false raises only the property notification; TaskEvent fires only when
            // IsScanOver becomes true.
            IsScanOver = false;
            _timer.Start();
        }

        /// <summary>
        /// Stops the progress timer first so no tick runs against a stopping scan. Subscribers then
        /// get TaskEvent Canceled, followed by TaskEvent Finish from the DupModelState setter
        /// through IsScanOver.
        /// </summary>
        public void StopScan()
        {
            _timer.Stop();

            ScanMgr.StopScan();

            if (TaskEvent != null)
            {
                TaskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
            }

            DupModelState = DupTaskState.Finish;
        }

        public event TaskEventHandler TaskEvent;

        private DupTaskState _dupModelState;
        /// <summary>
        /// Every assignment notifies, sets IsScanOver and raises DupTaskStateChangeEvent, even if
        /// the value is unchanged. Ready and Scanning set IsScanOver to false; Finish sets it to
        /// true and thereby raises TaskEvent Finish.
        /// </summary>
        public DupTaskState DupModelState
        {
            get
            {
                return _dupModelState;
            }

            set
            {
                _dupModelState = value;

                OnPropertyChanged("DupModelState");

                IsScanOver = _dupModelState == DupTaskState.Finish ? true : false;

                if (DupTaskStateChangeEvent != null)
                {
                    DupTaskStateChangeEvent(this, _dupModelState);
                }
            }
        }

        public event DupTaskStateChangeHandler DupTaskStateChangeEvent;

        /// <summary>
        /// this property is nessary for progress circle transition animation
        /// </summary>
        private double _progressPercent = 0.0;

        /// <summary>
        /// Changed in steps of one by OnTimer and reset to 0 in InitEVariables; it is not clamped
        /// here.
        /// </summary>
        public double ProgressPercent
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
        /// Share of post-processing done, from 0 to 100. OnFilterSameFiles writes it on the worker
        /// thread and OnTimer reads it as the last quarter of the progress estimate.
        /// </summary>
        private int filterPercent;

        /// <summary>
        /// True only when SizeSimilarInteger is 100, that is the Strict size setting. This picks
        /// both the scan started in Scan and the post-processing chosen in OnDupScanFinish.
        /// </summary>
        private bool IsDuplicateScan
        {
            get
            {
                return SizeSimilarInteger == 100;
            }
        }

        /// <summary>
        /// Summary of scan results by size categorized 6 category (music, image, ...)
        /// </summary>
        public long SizeScanned;
        /// <summary>
        /// The category totals are loaded by ClearDictionaryBySize or ClearDictionaryByName,
        /// lowered by DeleteFiles, and read by GetCategoryList.
        /// </summary>
        public long MusicSize;
        public long VideoSize;
        public long ImageSize;
        public long AppSize;
        public long DocSize;
        public long OthersSize;

        #endregion

        #region Binding Properties for controls.

        /// <summary>
        /// Built from the size fields on first read only; later size changes appear only after
        /// ClearDictionaryBySize or ClearDictionaryByName reassign it. Assignment raises no change
        /// notification.
        /// </summary>
        public List<CategoryItem> CategoryList
        {
            get
            {
                if (_categoryList == null)
                {
                    _categoryList = GetCategoryList();
                }
                return _categoryList;
            }

            set
            {
                _categoryList = value;
            }

        }

        private List<CategoryItem> _categoryList = null;
        /// <summary>
        /// Builds six items in a fixed order: music, video, image, app, document, other. Each item
        /// carries its category size and a pack URI for its bar image. As a side effect it sets
        /// TotalInformation to the sum of the six sizes; for example, 1 GB of music plus 512 MB of
        /// video gives the description of 1.5 GB.
        /// </summary>
        public List<CategoryItem> GetCategoryList()
        {
            List<CategoryItem> list = new List<CategoryItem>();
            CategoryItem musicCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_MUSIC, MusicSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarMusic.png", UriKind.Absolute));
            list.Add(musicCategory);

            CategoryItem videoCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_VIDEO, VideoSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarVideo.png", UriKind.Absolute));
            list.Add(videoCategory);

            CategoryItem imageCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_IMAGE, ImageSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarImage.png", UriKind.Absolute));
            list.Add(imageCategory);

            CategoryItem appCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_APP, AppSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarApp.png", UriKind.Absolute));
            list.Add(appCategory);

            CategoryItem documentCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_DOCUMENT, DocSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarDocument.png", UriKind.Absolute));
            list.Add(documentCategory);

            CategoryItem otherCategory = new CategoryItem(SOLLATRA.Properties.Resources.IDS_CATEGORYBAR_OTHER, OthersSize,
                new Uri(@"pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarOther.png", UriKind.Absolute));
            list.Add(otherCategory);

            long totalSizeScanned = 0;
            foreach (CategoryItem item in list)
            {
                totalSizeScanned += item.Size;
            }

            // Raises a TotalInformation notification on every call, including the first lazy build
            // from the CategoryList getter.
            TotalInformation = "Total " + DiagnoseUtility.GetSizeDescription(totalSizeScanned, 2) + " Scanned";

            return list;
        }
        private string _totleInformation = string.Empty;
        public string TotalInformation
        {
            get
            {
                return _totleInformation;
            }

            set
            {
                _totleInformation = value;
                OnPropertyChanged("TotalInformation");
            }
        }

        /// <summary>
        /// The sizes must be copied out before DictionaryBySize.Clear runs, since clearing would
        /// reset the totals being read. CategoryList is rebuilt from the copied values, so the bar
        /// chart shows this dictionary's totals.
        /// </summary>
        public void ClearDictionaryBySize()
        {
            MusicSize = DictionaryBySize.MusicSize;
            VideoSize = DictionaryBySize.VideoSize;
            ImageSize = DictionaryBySize.ImagesSize;
            AppSize = DictionaryBySize.AppsSize;
            DocSize = DictionaryBySize.DocumentsSize;
            OthersSize = DictionaryBySize.OtherSize;

            // SizeScanned equals the same sum that GetCategoryList computes again for
            // TotalInformation.
            SizeScanned = MusicSize + VideoSize + ImageSize + AppSize + DocSize + OthersSize; ;

            CategoryList = GetCategoryList();

            DictionaryBySize.Clear();
        }

        /// <summary>
        /// Same sequence as ClearDictionaryBySize but reads the name dictionary, which is filled by
        /// similar-name scans.
        /// </summary>
        public void ClearDictionaryByName()
        {
            MusicSize = DictionaryByName.MusicSize;
            VideoSize = DictionaryByName.VideoSize;
            ImageSize = DictionaryByName.ImagesSize;
            AppSize = DictionaryByName.AppsSize;
            DocSize = DictionaryByName.DocumentsSize;
            OthersSize = DictionaryByName.OtherSize;

            SizeScanned = MusicSize + VideoSize + ImageSize + AppSize + DocSize + OthersSize; ;

            CategoryList = GetCategoryList();

            DictionaryByName.Clear();
        }

        /// <summary>
        /// Summary of scanning results by size
        /// Key: Size
        /// Value: Instance of DupGroupObject
        /// </summary>
        public SizeDictionary DictionaryBySize { get; private set; }

        /// <summary>
        /// Summary of scanning results by hash
        /// Key: Hash
        /// Value: Instance of DupGroupObject
        /// </summary>
        public HashDictionary DictionaryByHash { get; private set; }

        /// <summary>
        /// Flat result list. After OnFilterSameFiles or OnFilterSameGroups, each group header is
        /// followed directly by its files. GenerateNewGroupsBySize replaces the whole instance, so
        /// references taken before that point end up holding the cleared old collection.
        /// </summary>
        public DupObjectCollection DFCollection { get; private set; }

        private NameDictionary _dictionaryByName = null;
        /// <summary>
        /// Created on first access and kept for the model's lifetime; ClearResult4FuzzyScan and
        /// ClearDictionaryByName empty it but keep the instance.
        /// </summary>
        public NameDictionary DictionaryByName
        {
            get
            {
                if (_dictionaryByName == null)
                {
                    _dictionaryByName = new NameDictionary();
                }

                return _dictionaryByName;
            }
        }

        private FuzzyDictionary _fuzzyDictionary = null;
        public FuzzyDictionary FuzzyDictionary
        {
            get
            {
                if (_fuzzyDictionary == null)
                {
                    _fuzzyDictionary = new  FuzzyDictionary();

                }

                return _fuzzyDictionary;
            }
        }

        private int _foundCount;
        /// <summary>
        /// Notifies only on change. OnTimer resets it to 0 and adds target by target, so bindings
        /// may see partial sums during a tick.
        /// </summary>
        public int FoundCount
        {
            get
            {
                return _foundCount;
            }

            set
            {
                if (_foundCount != value)
                {
                    _foundCount = value;
                    OnPropertyChanged("FoundCount");
                }
            }
        }

        /// <summary>
        /// define scan target collection
        /// </summary>
        private ScanTargetTable _scanTargetList;
        /// <summary>
        /// Created lazily with the duplicate-scan type code; StoreScanTargetScanToDataBase saves
        /// its state under that same code.
        /// </summary>
        public ScanTargetTable ScanTargetList
        {
            get
            {
                if (_scanTargetList == null)
                {
                    _scanTargetList = new ScanTargetTable((int)ScanType.ScanDuplicate);
                }

                return _scanTargetList;
            }
        }

        /// <summary>
        /// Scan Target File Object Found Number List
        /// </summary>
        private ObservableCollection<ScanProgressItem> _scanProgressList;
        internal ObservableCollection<ScanProgressItem> ScanProgressList
        {
            get
            {
                if (_scanProgressList == null)
                {
                    _scanProgressList = new ObservableCollection<ScanProgressItem>();
                }

                return _scanProgressList;
            }

            set
            {
                _scanProgressList = value;
            }

        }

        /// <summary>
        /// File Filter ( Folder )
        /// a. Files or Folders under the folders Windows, Progran Files and Program File (x86) are not scanned;
        /// b. All the files under the cookies folder are not scanned.
        /// </summary>
        private HashSet<String> _filteredFolders;
        /// <summary>
        /// The field is assigned before InitFilteredFolders runs. Because of that, the
        /// FilteredFolders.Add calls inside it get this same set back and do not recurse. The
        /// entries are stored upper-cased, so callers should compare upper-cased paths.
        /// </summary>
        public HashSet<String> FilteredFolders
        {
            get
            {
                if (_filteredFolders == null)
                {
                    _filteredFolders = new HashSet<string>();
                    InitFilteredFolders();
                }

                return _filteredFolders;
            }
        }

        /// <summary>
        /// File Filter ( Folder )
        /// If the folders is "$Recycle.Bin" or "System Volume Infomation", which can't delete by user., delete operation will skip all the files in this folder;
        /// </summary>
        private HashSet<String> _filteredSpecialFolders;
        /// <summary>
        /// Built the same way as FilteredFolders, with the field assigned before
        /// InitFilteredSpecialFolders so its Add calls reach the new set.
        /// </summary>
        public HashSet<String> FilteredSpecialFolders
        {
            get
            {
                if (_filteredSpecialFolders == null)
                {
                    _filteredSpecialFolders = new HashSet<string>();
                    InitFilteredSpecialFolders();
                }

                return _filteredSpecialFolders;
            }
        }

        private HashSet<String> _commonFolders = null;
        /// <summary>
        /// Holds the desktop, documents, pictures, videos and music folders as returned by the
        /// system, without upper-casing, unlike the filtered-folder sets.
        /// </summary>
        public HashSet<String> CommonFolders
        {
            get
            {
                if (_commonFolders == null)
                {
                    _commonFolders = new HashSet<string>();

                    _commonFolders.Add(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));

                }

                return _commonFolders;
            }

        }
        #endregion

        #region Properties and Fields for windows mode backgroundscan and quit
        /// <summary>
        /// Flag: is scan over?
        /// </summary>
        private bool _isScanOver;
        /// <summary>
        /// Each time it is set to true, TaskEvent Finish is raised before the property
        /// notification, so listeners may see the event while bindings still hold the old value.
        /// </summary>
        public bool IsScanOver
        {
            get
            {
                return _isScanOver;
            }

            set
            {
                _isScanOver = value;

                if (IsScanOver)
                {
                    if (TaskEvent != null)
                    {
                        TaskEvent(this, new TaskEventArgs(UserTaskState.Finish));
                    }
                }

                OnPropertyChanged("IsScanOver");
            }
        }

        private bool _isRescan;
        public bool IsRescan
        {
            get
            {
                return _isRescan;
            }

            set
            {
                _isRescan = value;
                OnPropertyChanged("IsRescan");
            }
        }
        #endregion Properties and Fields for windows mode.

        #region Singleton Pattern
        private static DuplicatesFinderViewModel _duplicatesVM = null;
        /// <summary>
        /// Created on first access and returned on every later access; this is the only way code
        /// outside the class gets an instance.
        /// </summary>
        public static DuplicatesFinderViewModel DuplicatesVM
        {
            get
            {
                if (_duplicatesVM == null)
                {
                    _duplicatesVM = new DuplicatesFinderViewModel();
                }

                return _duplicatesVM;
            }
        }
        #endregion Singleton Pattern

        #region Long Scan Container
        /// <summary>
        /// Guards ScanCount and ScanSize on scan targets: OnOneFileFound takes the write lock from
        /// scan callbacks and OnTimer takes the read lock from timer threads.
        /// </summary>
        readonly ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Sets up the result containers and the file-found counter, a one-second progress timer
        /// (InitEVariables replaces it on every scan), and the finish hook that starts
        /// post-processing.
        /// </summary>
        private DuplicatesFinderViewModel()
        {
            // Initial variables for binding.
            this.DictionaryBySize = new SizeDictionary();
            this.DictionaryByHash = new HashDictionary();
            this.DFCollection = new DupObjectCollection();

            // Register notified function when one file is found.
            this.DFCollection.DupFileFound += this.OnOneFileFound;

            // Initial timer
            _timer = new System.Timers.Timer();
            _timer.Interval = OneSecond;
            _timer.Elapsed += OnTimer;

            // Register event for dulicates scan finish
            ScanMgr.DupScanFinishEvent += OnDupScanFinish;
        }

        /// <summary>
        /// When the singleton is finalized, the current scan-target selection is still written to
        /// the database.
        /// </summary>
        ~DuplicatesFinderViewModel()
        {
            StoreScanTargetScanToDataBase();
        }

        #region Scan preferences properties (NameSimilar, SizeSimilar, FilterFiles)
        /// <summary>
        /// Maps the name-similarity setting to a fraction: Loose 0.85, Medium 0.95, and anything
        /// else 1.0, which means exact names. Scan passes this value to ScanSimilarFiles.
        /// </summary>
        public double NameSimilarPercent
        {
            get
            {
                switch(SettingsVM.VM.NameSimilar)
                {
                    case SettingsVM.EmNameSimilar.Loose:
                        return 0.85;
                    case SettingsVM.EmNameSimilar.Medium:
                        return 0.95;
                    default:
                        return 1.0;
                }
            }
        }
        /// <summary>
        /// Same mapping as NameSimilarPercent on a 0 to 100 scale.
        /// </summary>
        public int NameSimilarInteger
        {
            get
            {
                switch (SettingsVM.VM.NameSimilar)
                {
                    case SettingsVM.EmNameSimilar.Loose:
                        return 85;
                    case SettingsVM.EmNameSimilar.Medium:
                        return 95;
                    default:
                        return 100;
                }
            }
        }

        /// <summary>
        /// Nosimilar gives 0, which makes OnGenerateNewGroupsBySize skip size regrouping. Loose is
        /// 0.6, Medium 0.9, and Strict or any other value is 1.0. The value is handed to
        /// DicSizeToGroupObject.Add as the size tolerance.
        /// </summary>
        public double SizeSimilarPercent
        {
            get
            {
                switch(SettingsVM.VM.SizeSimilar)
                {
                    case SettingsVM.EmSizeSimilar.Nosimilar:
                        return 0.0;
                    case SettingsVM.EmSizeSimilar.Loose:
                        return 0.6;
                    case SettingsVM.EmSizeSimilar.Medium:
                        return 0.9;
                    case SettingsVM.EmSizeSimilar.Strict:
                        return 1.0;
                    default:
                        return 1.0;
                }
            }
        }

        /// <summary>
        /// Unlike SizeSimilarPercent, an unlisted setting returns 1 here, not 100, so
        /// IsDuplicateScan is false for it and a similar scan runs.
        /// </summary>
        public int SizeSimilarInteger
        {
            get
            {
                switch(SettingsVM.VM.SizeSimilar)
                {
                    case SettingsVM.EmSizeSimilar.Nosimilar:
                        return 0;
                    case SettingsVM.EmSizeSimilar.Loose:
                        return 60;
                    case SettingsVM.EmSizeSimilar.Medium:
                        return 90;
                    case SettingsVM.EmSizeSimilar.Strict:
                        return 100;
                    default:
                        return 1;
                }
            }
        }
        #endregion Scan preferences properties (NameSimilar, SizeSimilar, FilterFiles)

        #region Duplicate scan progress Functions(OnOneFileFound, OnGenerateNewGroup)
        /// <summary>
        /// Adds the file to every non-group progress item whose path appears, ignoring case, inside
        /// the found path. Nested targets therefore both count it: with targets C:\ and C:\Users, a
        /// 10-byte file C:\Users\a.txt adds one file and 10 bytes to each.
        /// </summary>
        private void OnOneFileFound(string path, long size)
        {
            foreach (ScanProgressItem progressItem in ScanProgressList)
            {
                if (!progressItem.IsGroup && path.ToUpper().Contains(progressItem.Path.ToUpper()))
                {
                    _rwLock.EnterWriteLock();
                    try
                    {
                        progressItem.Target.ScanCount += 1;
                        progressItem.Target.ScanSize += size;
                    }
                    finally
                    {
                        _rwLock.ExitWriteLock();
                    }
                }
            }; 
        }

        /// <summary>
        /// Called by ScanMgr when scanning ends. Post-processing runs on a BackgroundWorker so the
        /// caller is not blocked, and both branches finish by setting DupModelState to Finish on
        /// the UI thread.
        /// </summary>
        private void OnDupScanFinish(object sender)
        {   
            if (IsDuplicateScan)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += OnGenerateNewGroupsByBinary;
                worker.RunWorkerAsync();
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += OnGenerateNewGroupsBySize;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Removes entries whose FullPath repeats, ignoring case, while keeping the first
        /// occurrence and the original order. For example, C:\A\x, c:\a\X and C:\B\x reduce to
        /// C:\A\x and C:\B\x. The group object itself is cleared and refilled rather than replaced.
        /// </summary>
        private void FilterSameFilesInGroup(DupGroupObject group)
        {
            Collection<FileObject> temp = new Collection<FileObject>();

            for (int i = 0; i < group.Count; i++)
            {
                bool isValid = true;

                foreach (FileObject file in temp)
                {
                    if (group[i].FullPath.ToUpper().Equals(file.FullPath.ToUpper()))
                    {
                        isValid = false;
                        break;
                    }
                }

                if (isValid)
                {
                    temp.Add(group[i]);
                }
            }

            group.Clear();

            foreach (FileObject file in temp)
            {
                group.Add(file);
            }
        }

        /// <summary>
        /// Keeps lstGroup in descending Size order by scanning from the end and inserting after the
        /// last group that is at least as large, so equal sizes keep their arrival order. With
        /// sizes 300, 200, 100, a new 200 goes after the existing 200. A new 400 matches nothing
        /// and is inserted at index 0.
        /// </summary>
        private void AddGroupForDuplicates(List<IFileObject> lstGroup, DupGroupObject group)
        {
            if (lstGroup.Count == 0)
            {
                lstGroup.Add(group);
                return;
            }

            bool added = false;
            
            // Keep the duplicate list by descending. lstGroup is order by descending.
            for (int i = lstGroup.Count - 1; i >= 0; i--)
            {
                if (lstGroup[i].Size >= group.Size)
                {
                    lstGroup.Insert(i + 1, group);
                    added = true;
                    break;
                }
            }

            if (!added)
            {
                lstGroup.Insert(0, group);
            }
        }

        /// <summary>
        /// Deduplicates paths inside each group and discards groups left with one file or none. It
        /// then rebuilds DFCollection as size-sorted headers, each followed by its files. Items
        /// that are not group headers are only counted toward progress and are rebuilt from their
        /// groups.
        /// </summary>
        private void OnFilterSameFiles(object sender, DoWorkEventArgs e)
        {
            DupObjectCollection newDupCollect = new DupObjectCollection();
            List<IFileObject> lstGroup = new List<IFileObject>();

            int i = 0;
            int count = DFCollection.Count;

            foreach (IFileObject instance in DFCollection)
            {
                if (instance.IsGroupHeader == true && instance is DupGroupObject)
                {
                    FilterSameFilesInGroup(instance as DupGroupObject);

                    if ((instance as DupGroupObject).Count > 1)
                    {
                        AddGroupForDuplicates(lstGroup, instance as DupGroupObject);
                    }
                }

                // Indicate the scan progerss
                i ++;
                // count includes every item, not just headers, so with 50 items the value reaches
                // 50 after 25 of them. An empty collection never enters the loop, so there is no
                // division by zero.
                filterPercent = i * 100 / count;
            }

            for (int j = 0; j < lstGroup.Count; ++j)
            {
                newDupCollect.Add(lstGroup[j]);
                foreach (FileObject file in lstGroup[j] as DupGroupObject)
                {
                    newDupCollect.Add(file);
                }
            }

            // Clearing and refilling the same instance keeps the DupFileFound subscription and any
            // other holder of DFCollection pointing at the live results.
            DFCollection.Clear();
            foreach (IFileObject instance in newDupCollect)
            {
                DFCollection.Add(instance);
            }
        }

        /// <summary>
        /// Rounds up so the key never falls short of the requested share: 0.85 of 10 gives 8.5,
        /// which becomes 9, and 0.95 of 7 gives 6.65, which becomes 7.
        /// </summary>
        private int GetMinLen(int len, double percent)
        {
            return (int)Math.Ceiling(percent * len);
        }

        /// <summary>
        /// Picks the shortest name in the group, without extension if ExcludeFileExt is set. Its
        /// leading and trailing keyLen characters become the prefix and suffix keys, each also
        /// returned as a BigInteger built from default-encoding bytes. It returns true only if
        /// every name starts with the prefix and ends with the suffix, using ordinal comparison.
        /// Example at 0.85: report1 and report12 give keyLen 6 with prefix report and suffix
        /// eport1, and report12 ends in port12, so the result is false.
        /// </summary>
        private bool HasSameKeys(DupGroupObject group, out BigInteger beginKey, out BigInteger endKey)
        {
            string name;

            if (SettingsVM.VM.ExcludeFileExt == true)
            {
                // group[0] means the group must hold at least one file.
                name  = System.IO.Path.GetFileNameWithoutExtension(group[0].Name);
            }
            else
            {
                name = group[0].Name;
            }

            int minLen = name.Length;
            string current;
            foreach (FileObject file in group)
            {
                current = file.Name;

                if (SettingsVM.VM.ExcludeFileExt == true)
                {
                    current = System.IO.Path.GetFileNameWithoutExtension(current);
                }

                if (minLen > current.Length)
                {
                    minLen = current.Length;
                    name = current;
                }
            }
                            
            // Uses ScanMgr.NameSimilarPercent rather than this class's NameSimilarPercent; at 1.0
            // the keys are the whole shortest name.
            int keyLen = GetMinLen(minLen, ScanMgr.NameSimilarPercent);
            string keyPreStr = name.Substring(0, keyLen);
            string keyEndStr = name.Substring(minLen - keyLen, keyLen);

            // These BigIntegers are compared with group Hash values in IsDuplicateGroupInResults.
            beginKey = new BigInteger(Encoding.Default.GetBytes(keyPreStr));
            endKey = new BigInteger(Encoding.Default.GetBytes(keyEndStr));

            string oneName;
            foreach (FileObject file in group)
            {
                oneName = file.Name;

                if (SettingsVM.VM.ExcludeFileExt == true)
                {
                    oneName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                }

                if (!oneName.Substring(0, keyLen).Equals(keyPreStr))
                {
                    return false;
                }

                if (!oneName.Substring(oneName.Length - keyLen, keyLen).Equals(keyEndStr))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when both groups have the same count and every path of group1 appears in group2,
        /// ignoring case. Once FilterSameFilesInGroup has removed repeated paths, this amounts to
        /// equal sets of files.
        /// </summary>
        private bool IsSameGroup(DupGroupObject group1, DupGroupObject group2)
        {
            if (group1.Count != group2.Count)
            {
                return false;
            }

            foreach(FileObject file1 in group1)
            {
                bool bfind = false;
                foreach (FileObject file2 in group2)
                {
                    if (file1.FullPath.ToUpper().Equals(file2.FullPath.ToUpper()))
                    {
                        bfind = true;
                        break;
                    }
                }

                if (bfind == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Treats the group as redundant when its names share keys and at least two reference
        /// groups with a matching Hash hold the same files. The group itself counts if it is in the
        /// list and its Hash matches. OnFilterSameGroups removes each redundant group from the
        /// references, so of two identical groups the first is dropped and the second then finds
        /// only itself and is kept.
        /// </summary>
        private bool IsDuplicateGroupInResults(DupGroupObject group, List<DupGroupObject> referenceGroups)
        {
            BigInteger beginKey, endKey;

            // 1. For a group: All files have the same name prefix and suffix
            if (HasSameKeys(group, out beginKey, out endKey))
            {
                int count = 0;
                // 2. There are another to goups, whose key is same with this one.
                foreach(DupGroupObject refGroup in referenceGroups)
                {
                    if (refGroup.Hash == beginKey || refGroup.Hash == endKey)
                    {
                        if (IsSameGroup(refGroup, group))
                        {
                            ++count;
                            if (count > 1)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gathers every header as a reference, then keeps each group that
        /// IsDuplicateGroupInResults does not flag. It rebuilds DFCollection in the original order
        /// as headers followed by their files. Removing a flagged group from lstReferGroup ensures
        /// that one copy of a repeated group survives.
        /// </summary>
        private void OnFilterSameGroups(object sender, DoWorkEventArgs e)
        {
            DupObjectCollection newDupCollect = new DupObjectCollection();

            List<IFileObject> lstGroup = new List<IFileObject>();
            List<DupGroupObject> lstReferGroup = new List<DupGroupObject>();

            foreach (IFileObject instance in DFCollection)
            {
                if (instance.IsGroupHeader == true && instance is DupGroupObject)
                {
                    lstReferGroup.Add(instance as DupGroupObject);
                }
            }

            foreach (IFileObject instance in DFCollection)
            {
                if (instance.IsGroupHeader == true && instance is DupGroupObject)
                {
                    if (!IsDuplicateGroupInResults(instance as DupGroupObject, lstReferGroup))
                    {
                        lstGroup.Add(instance);
                    }
                    else
                    {
                        lstReferGroup.Remove(instance as DupGroupObject);
                    }
                }
            }

            for (int j = 0; j < lstGroup.Count; ++j)
            {
                newDupCollect.Add(lstGroup[j]);
                foreach (FileObject file in lstGroup[j] as DupGroupObject)
                {
                    newDupCollect.Add(file);
                }
            }

            // Refills the existing instance rather than replacing it, as OnFilterSameFiles does.
            DFCollection.Clear();
            foreach (IFileObject instance in newDupCollect)
            {
                DFCollection.Add(instance);
            }
        }

        /// <summary>
        /// Worker-thread path for exact duplicate scans: only path deduplication and size sorting,
        /// with no regrouping.
        /// </summary>
        private void OnGenerateNewGroupsByBinary(object sender, DoWorkEventArgs e)
        {
            OnFilterSameFiles(sender, e);

            // DupModelState raises PropertyChanged and TaskEvent, so it is set on the UI thread
            // through Invoke, which blocks the worker until the UI has applied it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DupModelState = DupTaskState.Finish;
            }));
        }
        /// <summary>
        /// Order matters: size regrouping builds new groups, path filtering then drops single-file
        /// groups and sorts by size, and group filtering last removes groups that repeat the same
        /// files.
        /// </summary>
        private void OnGenerateNewGroupsBySize(object sender, DoWorkEventArgs e)
        {
            if (SizeSimilarPercent > 0)
            {
                GenerateNewGroupsBySize();
            }
            OnFilterSameFiles(sender, e);
            OnFilterSameGroups(sender, e);

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DupModelState = DupTaskState.Finish;
            }));
        }

        /// <summary>
        /// Spreads the group's files into size buckets keyed by DicSizeToGroupObject with the
        /// current size tolerance; each file carries the parent group's Hash. Null entries are
        /// skipped.
        /// </summary>
        private DicSizeToGroupObject DecomposeGroupBySize(DupGroupObject group)
        {
            DicSizeToGroupObject dicSizeToFile = new DicSizeToGroupObject();

            foreach (FileObject file in group)
            {
                FileObject realFile = file;
                if (realFile != null)
                {
                    dicSizeToFile.Add(realFile, SizeSimilarPercent, group.Hash);
                }
            }

            return dicSizeToFile;
        }

        /// <summary>
        /// Replaces each group header with the size sub-groups that hold more than one file, each
        /// copied into a new SmallGroupObject with the parent Hash. Files listed after headers in
        /// the old collection are not carried over directly; they come back through the new groups.
        /// </summary>
        private void GenerateNewGroupsBySize()
        {
            DupObjectCollection newDupCollect = new DupObjectCollection();

            foreach (IFileObject instance in DFCollection)
            {
                if (instance.IsGroupHeader == true && instance is DupGroupObject)
                {
                    DicSizeToGroupObject dicSizeToFile = DecomposeGroupBySize(instance as DupGroupObject);
                    foreach (SmallGroupObject group in dicSizeToFile.Values)
                    {
                        if (group.Count > 1)
                        {
                            SmallGroupObject bufGroup = new SmallGroupObject(group.Hash);

                            foreach (SmallFileObject file in group)
                            {
                                bufGroup.Push(file);
                            }

                            newDupCollect.Add(bufGroup);
                        }
                    }
                }
            }

            // Subscribes before the swap so file-found counting continues on the replacement
            // collection.
            newDupCollect.DupFileFound += this.OnOneFileFound;
            DFCollection.Clear();
            DFCollection = newDupCollect;
        }
        #endregion Duplicate scan progress Functions(OnOneFileFound, OnGenerateNewGroup)

        #region scan timer operation

        /// <summary>
        /// Elapsed runs on a pool thread. The timer is stopped at the start and restarted at the
        /// end, so ticks never overlap even when a pass takes longer than a second. ProgressPercent
        /// moves up by at most one point per tick toward the computed estimate and never moves
        /// down.
        /// </summary>
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            FoundCount = 0;

            long sizeScaned = 0;

            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (item.IsGroup == false)
                {
                    ScanTarget scanTarget = item.Target;
                    item.State = scanTarget.State;

                    // The read lock pairs with the write lock in OnOneFileFound, so ScanCount and
                    // ScanSize of one target are read together.
                    _rwLock.EnterReadLock();
                    try
                    {
                        item.ScanCount = scanTarget.ScanCount;
                        FoundCount += item.ScanCount;
                        item.ScanSize = scanTarget.ScanSize;
                        sizeScaned += item.ScanSize;
                    }
                    finally
                    {
                        _rwLock.ExitReadLock();
                    }
                }
            }

            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                int scanDiskTotal = 0, calculateHashTotal = 0, makeDupCollectionTotal = 0;
                int scanDiskRemian = ScanMgr.GetTaskCount(ScanThreadType.ScanDiskThread, out scanDiskTotal);
                int calculateHashReamin = ScanMgr.GetTaskCount(ScanThreadType.CalculateHashThread, out calculateHashTotal);
                int makeDupCollectionReamin = ScanMgr.GetTaskCount(ScanThreadType.MakeDupCollectionThread, out makeDupCollectionTotal);
                // Stage weights are 10 for disk scan, 89 for hashing and 1 for collection
                // building. Example: disk 0 of 4 left gives 10; hash 50 of 100 left gives 89 minus
                // 44, which is 45; collection 1 of 1 left gives 0. The stage total is 55.
                int percentScanDisk = (scanDiskTotal == 0) ? 0 : (10 - scanDiskRemian * 10 / scanDiskTotal);
                int percentCalculateHash = (calculateHashTotal == 0) ? 0 : (89 - calculateHashReamin * 89 / calculateHashTotal);
                // Integer division makes this stage worth 1 only once fewer tasks remain than the
                // total, and 0 while none has finished.
                int percentMakeDupCollection = (makeDupCollectionTotal == 0) ? 0 : (1 - makeDupCollectionReamin / makeDupCollectionTotal);

                int total = percentScanDisk + percentCalculateHash + percentMakeDupCollection;
                // Scan stages fill three quarters and post-processing the last quarter: a stage
                // total of 55 with filterPercent 0 gives 55 × 3 / 4, which is 41.
                total = total * 3 / 4 + filterPercent / 4;

                if (total > this.ProgressPercent)
                {
                    this.ProgressPercent += 1;
                }
            }
            else
            {
                int totalMakeNameDic = 0;
                int totalInitFuzzy = 0;
                int totalFillFuzzy = 0;
                int totalMakeFuzzyGroup = 0;

                int remianMakeNameDic = ScanMgr.GetTaskCount(ScanThreadType.MakeNameDictionaryThread, out totalMakeNameDic);
                int remianInitFuzzy = ScanMgr.GetTaskCount(ScanThreadType.InitFuzzyDictionaryThread, out totalInitFuzzy);
                int remianFillFuzzy = ScanMgr.GetTaskCount(ScanThreadType.FillFuzzyDictionaryThread, out totalFillFuzzy);
                int remianMakeFuzzyGroup = ScanMgr.GetTaskCount(ScanThreadType.MakeFuzzyGroupCollectionThread, out totalMakeFuzzyGroup);

                // Similar scans weight their four stages 25 each; for example 10 of 40
                // name-dictionary tasks left gives 25 minus 6, which is 19.
                int percentNameDic = (totalMakeNameDic == 0) ? 0 : (25 - remianMakeNameDic * 25 / totalMakeNameDic);
                int percentInitFuzzy = (totalInitFuzzy == 0) ? 0 : (25 - remianInitFuzzy * 25 / totalInitFuzzy);
                int percentFill = (totalFillFuzzy == 0) ? 0 : (25 - remianFillFuzzy * 25 / totalFillFuzzy);
                int percentMakeFuzzyGroup = (totalMakeFuzzyGroup == 0) ? 0 : (25 - remianMakeFuzzyGroup * 25 / totalMakeFuzzyGroup);

                int total = percentNameDic + percentInitFuzzy + percentFill + percentMakeFuzzyGroup;
                total = total * 3 / 4 + filterPercent / 4;

                if (total > this.ProgressPercent)
                {
                    this.ProgressPercent += 1;
                }
            }

            // The summary uses the file count just summed over non-group targets.
            this.ScanResultSummary = string.Format(SOLLATRA.Properties.Resources.IDS_TEXT_SCANRESULTSUMMARY_DUPLICATEFORMAT, FoundCount);

            _timer.Start();
        }

        /// <summary>
        /// Timer intervals are in milliseconds, so this gives a one-second tick.
        /// </summary>
        private const double OneSecond = 1000;

        private const double ThreeSecond = 3000;

        private const double FiveSecond = 5000;

        private const double HundredSeconds = 100000.0;

        private System.Timers.Timer _timer;
        #endregion //scan timer operation
        #endregion Long Scan Container

        #region Short Scan Container

        /// <summary>
        /// Empties the containers used by similar-name scans and the shared result list; the
        /// instances are kept.
        /// </summary>
        public void ClearResult4FuzzyScan()
        {
            this.DictionaryByName.Clear();
            this.FuzzyDictionary.Clear();
            this.DFCollection.Clear();
        }

        /// <summary>
        /// Empties the containers used by exact duplicate scans and the shared result list.
        /// </summary>
        public void ClearResult4DupScan()
        {
            this.DictionaryBySize.Clear();
            this.DictionaryByHash.Clear();
            this.DFCollection.Clear();
        }

        /// <summary>
        /// Clears only the size and hash dictionaries and leaves DFCollection intact, so results
        /// stay visible.
        /// </summary>
        public void ClearBuffer()
        {
            this.DictionaryBySize.Clear();
            this.DictionaryByHash.Clear();
        }

        #region use the path should be filter, e.g. Windows system folders

        /// <summary>
        /// Adds upper-cased system, program, profile-data, cache and start-menu folders, plus the
        /// recycle bin and System Volume Information on each fixed or removable drive. Adding a
        /// path twice, as with Cookies, leaves one entry, because this is a HashSet.
        /// </summary>
        private void InitFilteredFolders()
        {
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Windows).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Cookies).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Cookies).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToUpper());
            FilteredFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData).ToUpper());

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                {
                    FilteredFolders.Add(Path.Combine(drive.RootDirectory.FullName, "$Recycle.Bin").ToUpper());
                    FilteredFolders.Add(Path.Combine(drive.RootDirectory.FullName, "System Volume Information").ToUpper());
                }
            }
        }

        /// <summary>
        /// Adds the same per-drive recycle bin and System Volume Information paths, plus the bare
        /// folder name .SVN, which is a name rather than a full path.
        /// </summary>
        private void InitFilteredSpecialFolders()
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                {
                    FilteredSpecialFolders.Add(Path.Combine(drive.RootDirectory.FullName, "$Recycle.Bin").ToUpper());
                    FilteredSpecialFolders.Add(Path.Combine(drive.RootDirectory.FullName, "System Volume Information").ToUpper());
                }
            }

            FilteredSpecialFolders.Add(".svn".ToUpper());
        }
        #endregion

        #region Clean Function

        /// <summary>
        /// Goes through the list from the end. For each file that still exists it makes one
        /// shredding pass, and any exception is swallowed so one failure does not stop the rest.
        /// Success is judged later, in DeleteFiles, by whether the file still exists.
        /// </summary>
        private void DeleteFilesByShredder(List<FileObject> lstFiles)
        {
            List<FileObject> files = lstFiles;
            for (int i = files.Count - 1; i >= 0; --i)
            {
                FileObject file = files[i];

                string fullPath = file.FullPath;
                try
                {
                    if (System.IO.File.Exists(fullPath))
                    {
                        int shreadLoop = 1;
                        int shreadedFileCount = 0;
                        double shreadedBytes = 0.0;
                        NukeFiles(fullPath, shreadLoop, ref shreadedFileCount, ref shreadedBytes, IntPtr.Zero);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same loop as DeleteFilesByShredder, with each existing file passed to
        /// SOLLATRAUtilities.DeleteFile and its exceptions swallowed.
        /// </summary>
        private void DeleteFilesByShellAPI(List<FileObject> lstFiles)
        {
            List<FileObject> files = lstFiles;
            for (int i = files.Count - 1; i >= 0; --i)
            {
                FileObject file = files[i];

                string fullPath = file.FullPath;
                try
                {
                    if (System.IO.File.Exists(fullPath))
                    {
                        SOLLATRAUtilities.DeleteFile(fullPath, true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        
        /// <summary>
        /// spaceSaved and the category sizes are reduced only for listed files that no longer
        /// exist once deletion has been tried. Type codes outside 1 to 6 reduce no category
        /// but still add to spaceSaved.
        /// </summary>
        public void DeleteFiles(List<DupGroupObject> lstGroups, List<FileObject> lstFiles, bool bShreded = true)
        {
            // bShreded picks native shredding or the utility delete, and the default is shredding.
            if (bShreded)
            {
                DeleteFilesByShredder(lstFiles);
            }
            else
            {
                DeleteFilesByShellAPI(lstFiles);
            }

            // A file counts as deleted if it is missing afterwards, even if it was already gone
            // before the call. With 100, 200 and 300 byte files where the 200-byte file stays
            // locked, spaceSaved is 400.
            List<FileObject> deletedFiles = lstFiles.FindAll(file => !System.IO.File.Exists(file.FullPath));
            long spaceSaved = 0;
            foreach (FileObject file in deletedFiles)
            {
                spaceSaved += file.Size;

                switch (FileExtensionUtility.Utility.GetFileType(file.FullPath))
                {
                    case 1:
                        MusicSize -= file.Size;
                        break;
                    case 2:
                        VideoSize -= file.Size;
                        break;
                    case 3:
                        ImageSize -= file.Size;
                        break;
                    case 4:
                        AppSize -= file.Size;
                        break;
                    case 5:
                        DocSize -= file.Size;
                        break;
                    case 6:
                        OthersSize -= file.Size;
                        break;
                }
            }

            foreach (FileObject file in deletedFiles)
            {
                // A delete event is raised for every listed file that is gone so DFCollection drops them.
                // OnDeleteFileObject acts only during duplicate or similar scans.
                OnDeleteFileObject(new FileSystemEventArgs(WatcherChangeTypes.Deleted, file.Folder, file.Name));
            }

            foreach (DupGroupObject group in lstGroups)
            {
                // Whole groups chosen for removal are taken out after their files are handled,
                // unless a file of the group is still on disk.
                if (group.Any(file => System.IO.File.Exists(file.FullPath)))
                {
                    continue;
                }
                DFCollection.Remove(group);
            }

            // The total of deleted files, whatever their type code, is added to the current
            // history entry.
            MainViewModel.MainVM.CurrentHistory.AddSpaceSavedByDuplicateFiles(spaceSaved);
        }
        #endregion
        #endregion  Short Scan Container

        #region Interface

        /// <summary>
        /// init operation
        /// </summary>
        private void InitEVariables()
        {
            // Clears exact-scan dictionaries, the result list and every target's counters so a new
            // scan starts from zero.
            DictionaryBySize.Clear();
            DictionaryByHash.Clear();

            DFCollection.Clear();

            foreach (IScanTarget scanTarget in ScanTargetList)
            {
                scanTarget.ScanSize = 0;
                scanTarget.ScanCount = 0;
            }

            FoundCount = 0;

            // Indicate the scan progerss
            ProgressPercent = 0;

            // The old timer is stopped and a new one is built with its own OnTimer subscription,
            // so a tick from the earlier scan cannot restart it.
            if (_timer != null)
            {
                _timer.Stop();
            }

            _timer = new System.Timers.Timer();
            _timer.Interval = OneSecond;
            _timer.Elapsed += OnTimer;
        }

        /// <summary>
        /// Adds an item linked to its target for each selected target and marks that target
        /// Running. For an unselected group with at least one selected member, it adds a single
        /// item for the group itself with no Target set. Code that touches Target checks IsGroup
        /// first, so these group items only show in the list.
        /// </summary>
        public void InitScanProgressList()
        {
            ScanProgressList.Clear();

            if (ScanTargetList != null && ScanTargetList.Count > 0)
            {
                foreach (IScanTarget target in ScanTargetList)
                {
                    if (target.IsSelected == true)
                    {
                        target.State = UserTaskState.Running;

                        ScanProgressItem progressItem = new ScanProgressItem();
                        progressItem.TargetName = target.Name;
                        progressItem.IsGroup = target.IsGroup;
                        progressItem.State = UserTaskState.Running;
                        progressItem.ScanSize = target.ScanSize;
                        progressItem.ScanCount = 0;
                        progressItem.Path = target.FullPath;
                        progressItem.Target = target as ScanTarget;

                        ScanProgressList.Add(progressItem);
                    }
                    else if (target.IsGroup)
                    {
                        foreach(IScanTarget groupTarget in target as ScanTargetGroup)
                        {
                            if (groupTarget.IsSelected == true)
                            {
                                ScanProgressItem progressItem = new ScanProgressItem();
                                progressItem.TargetName = target.Name;
                                progressItem.IsGroup = target.IsGroup;
                                progressItem.State = target.State;
                                progressItem.ScanSize = target.ScanSize;
                                progressItem.ScanCount = 0;
                                progressItem.Path = target.FullPath;

                                ScanProgressList.Add(progressItem);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves selection and state under the duplicate-scan type code; the finalizer also calls
        /// this.
        /// </summary>
        public void StoreScanTargetScanToDataBase()
        {
            ScanTargetList.UpdateTargetStatusToDataBase((int)ScanType.ScanDuplicate);
        }

        /// <summary>
        /// Exact match ignoring case against each entry this loop enumerates; it does not descend
        /// into group members, so a path below a target returns false.
        /// </summary>
        public bool IsExistOnScanTarget(string path)
        {
            foreach (IScanTarget target in ScanTargetList)
            {
                if (path.ToUpper().Equals(target.FullPath.ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every non-group item starts out adding to scan size, and is turned off when
        /// IsCoveredByOtherTarget reports another non-group item covering it. Scan calls this after
        /// ScanProgressList is built and before ScanMgr starts.
        /// </summary>
        public void InitScanTargetSizeAcumulateStatus()
        {
            foreach (ScanProgressItem progressItem in ScanProgressList)
            {
                if (progressItem.IsGroup == false)
                {
                    progressItem.Target.IsCalculateScanSize = true;
                    // Judge if this target should cal scan size. For example If scan "C:" and "C:\Documents and Setting",
                    // "C:\Documents and Setting" will not cal scan size.
                    foreach (ScanProgressItem judgeItem in ScanProgressList)
                    {
                        if (judgeItem.IsGroup == false  && !Object.ReferenceEquals(progressItem, judgeItem) && LargeFilesFinderViewModel.IsCoveredByOtherTarget(ScanProgressList, progressItem, judgeItem))
                        {
                            progressItem.Target.IsCalculateScanSize = false;
                            break;
                        }
                    }
                }
                
            }
        }
        #endregion Interface

        #region EventHandles

        /// <summary>
        /// These file-system change handlers forward to DFCollection only while the current scan
        /// type is the exact duplicate scan; otherwise they do nothing.
        /// </summary>
        public void OnRenameFileObject(RenamedEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnRenameFileObject(eventArgs);
            }
        }

        public void OnMoveFileObject(FileMoveEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnMoveFileObject(eventArgs);
            }
        }

        public void OnMoveReplaceFileObject(FileMoveReplaceEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnMoveReplaceFileObject(eventArgs);
            }
        }

        public void OnCopyReplaceFileObject(FileCopyReplaceEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnCopyReplaceFileObject(eventArgs);
            }
        }

        public void OnCopyFileObject(FileCopyEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnCopyFileObject(eventArgs);
            }
        }

        /// <summary>
        /// Unlike the other handlers, deletion is forwarded for similar scans too, which
        /// DeleteFiles relies on to drop removed files.
        /// </summary>
        public void OnDeleteFileObject(FileSystemEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate ||
                ScanMgr.CurrentScanType == ScanType.ScanSimiliar)
            {
                DFCollection.OnDeleteFileObject(eventArgs);
            }
        }

        public void OnChangedFileObject(FileChangedEventArgs eventArgs)
        {
            if (ScanMgr.CurrentScanType == ScanType.ScanDuplicate)
            {
                DFCollection.OnChangedFileObject(eventArgs);
            }
        }
        #endregion EventHandles
    }
}

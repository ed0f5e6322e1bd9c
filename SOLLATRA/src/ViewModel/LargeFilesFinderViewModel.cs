/*
 * Runs a large-file scan and turns its results into per-category lists that bound views display. A
 * caller first fills ScanProgressList from the selected scan targets (InitScan or
 * SetDefaultScanSetting). Scan or StartScan then marks nested and duplicate targets so their sizes
 * are not counted twice, hands the work to ScanMgr, and starts a 100 ms timer. Each tick copies
 * target state and sizes into the progress rows and moves ProgressPercent up; setting IsScanOver
 * to true totals the category sizes, stops the timer and raises TaskEvent. FillScanResults copies
 * entries from seven size-sorted sets into the bound collections, and DeleteFiles removes chosen
 * files from disk and then from both sets and lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SOLLATRA.Data;
using SOLLATRA.Diagnose;
using SOLLATRA.Properties;
using static SOLLATRA.ScanManager;
using SOLLATRA.Utilities;
using System.Timers;

namespace SOLLATRA.ViewModel
{
    /// <summary>
    /// Implements IUserTask so it can run as one task among others, and INotifyPropertyChanged so
    /// bound views see summary, state, progress and flag changes. FillScanResults refills the
    /// result collections with Clear and Add rather than replacing them, so existing bindings to
    /// those collections stay attached.
    /// </summary>
    internal class LargeFilesFinderViewModel : IUserTask, INotifyPropertyChanged
    {
        #region Constant
        /// <summary>
        /// Passed to the constructor of each of the seven SizeSortedSet instances; it is twice
        /// DisplayAmount.
        /// </summary>
        public const int KeepAmount = 200;
        /// <summary>
        /// Most entries FillScanResults copies from a set into its displayed list; OnTimer also
        /// uses it as the 100 scale of its percentage formula.
        /// </summary>
        public const int DisplayAmount = 100;
        #endregion

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Variables
        private string _scanResultSummary;

        private UserTaskState _state;

        private ScanMode _taskScanMode;

        public List<IScanTarget> ScanTargetListByDefault;
        private ScanTargetTable _scanTargetList;

        //scan target size list 
        ObservableCollection<ScanProgressItem> _scanProgressList;

        /// <summary>
        /// Holds upper-cased folder paths built lazily by the FilteredFolders getter, so any lookup
        /// against it needs upper-cased input to match.
        /// </summary>
        private HashSet<string> _filteredFolders;

        //common folder, music reading path...
        private HashSet<string> _commonFolders;

        private double _progressPercent;

        private bool _isScanOver;

        private List<CategoryItem> _categoryList;


        //scan result list
        private string _progressInfo;

        /// <summary>
        /// These seven bound collections, one per filter mode, each hold a slice of the matching
        /// size-sorted set and are refilled by FillScanResults.
        /// </summary>
        private ObservableCollection<IFileObject> _largeFilesList;

        private ObservableCollection<IFileObject> _musicFilesList;

        private ObservableCollection<IFileObject> _videoFilesList;

        private ObservableCollection<IFileObject> _imageFilesList;

        private ObservableCollection<IFileObject> _appFilesList;

        private ObservableCollection<IFileObject> _docFilesList;

        private ObservableCollection<IFileObject> _othersFilesList;

        private bool _isRescan;

        /// <summary>
        /// Public field with no change notification; the constructor sets it to Ready and
        /// IsScanOver sets it to ScanFinish.
        /// </summary>
        public LargeFilesTaskState TaskState;
        #endregion

        #region File filter mode
        /// <summary>
        /// Selects which displayed list and which size-sorted set GetSelectedFiles and
        /// RefreshResultsList work on; LargeFiles is the combined list and the others are per file
        /// type. It is changed through SetFilterMode.
        /// </summary>
        public enum LargeFilesFilterMode
        {
            LargeFiles = 0,

            Music,

            Video,

            Image,

            Apps,

            Document,

            Others
        }

        public enum LargeFilesTaskState
        {
            Ready = 0,

            Scanning,

            ScanFinish,
        }
        #endregion

        #region IUserTask
        //****************************************interface IUserTask:
        private LargeFilesFilterMode _filterMode;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the string passed must match the
        /// bound property name exactly or the view will not refresh.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string TaskName
        {
            get
            {
                return Resources.IDS_Task_Name_LargeFile;
            }
        }

        public string TaskDescription
        {
            get
            {
                return Resources.IDS_Task_Description_LargeFile;
            }
        }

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

        public UserTaskState State
        {
            get
            {
                return _state;
            }

            set
            {
                // Equal values return early, so a repeated assignment raises no PropertyChanged.
                if (_state == value)
                {
                    return;
                }
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Plain wrapper with no change notification; Scan sets AllinOne and StartScan sets
        /// whatever mode it is given.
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
        /// InitScan clears results and builds the progress list from the selected targets, then
        /// InitDefaultScanTargetsList clears that list again and rebuilds it from the system-drive
        /// favourite, so the default selection is what remains.
        /// </summary>
        public void SetDefaultScanSetting()
        {
            InitScan();
            InitDefaultScanTargetsList();
        }

        /// <summary>
        /// Polls scan progress every 100 ms through OnTimer; with no SynchronizingObject set,
        /// Elapsed runs on a thread-pool thread. It is created in the constructor and started by
        /// Scan or StartScan.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Number of non-group progress rows taken when a scan starts; OnTimer stops polling when
        /// it is zero.
        /// </summary>
        private int _curScanTargetNum;
        /// <summary>
        /// Full scan entry point. ScanProgressList must already hold the targets (through InitScan
        /// or SetDefaultScanSetting), because the target count and the nesting flags are computed
        /// from it here.
        /// </summary>
        public void Scan()
        {
            ProgressPercent = 0;
            if (TaskEvent != null)
            {
                TaskEvent(this, new TaskEventArgs(UserTaskState.Running));
            }
           
            // Must run before the scan starts, so each target's ScanSize is zeroed and nested or
            // duplicate targets are marked before sizes accumulate.
            InitScanTargetSizeAcumulateStatus();

            _curScanTargetNum = GetCurrentScanTargetNumber();
            ScanMgr.ScanTopSizeFilesInDefaultFolder();
            _timer.Start();

            // The mode is recorded only after the scan has been started, whereas StartScan sets it
            // first.
            TaskScanMode = ScanMode.AllinOne;
        }

        /// <summary>
        /// Running targets are marked Canceled before ScanMgr is told to stop. The timer is then
        /// stopped so no later tick copies target state into the progress rows.
        /// </summary>
        public void StopScan()
        {
            ModifyScanningTargetState(UserTaskState.Canceled);
            ScanMgr.StopScan();

            _timer.Stop();
            if (TaskEvent != null)
            {
                TaskEvent(this, new TaskEventArgs(UserTaskState.Canceled));
            }
        }

        public event TaskEventHandler TaskEvent;
        #endregion

        #region Method
        /// <summary>
        /// Empties both halves of each category, the size-sorted set and the list shown for it, so
        /// neither keeps entries from an earlier scan.
        /// </summary>
        public void ClearResult4TopSize()
        {
            SizeSortedFileSet.Clear();
            LargeFilesList.Clear();

            MusicSizeSortedFileSet.Clear();
            MusicFilesList.Clear();

            VideoSizeSortedFileSet.Clear();
            VideoFilesList.Clear();

            ImageSizeSortedFileSet.Clear();
            ImageFilesList.Clear();

            AppSizeSortedFileSet.Clear();
            AppFilesList.Clear();

            DocumentSizeSortedFileSet.Clear();
            DocFilesList.Clear();

            OtherSizeSortedFileSet.Clear();
            OthersFilesList.Clear();
        }

        /// <summary>
        /// Fills the upper-cased set of system and profile folders, plus the recycle bin and System
        /// Volume Information folder of each fixed or removable drive. It is called once from the
        /// FilteredFolders getter, and adding a path already in the HashSet leaves it unchanged.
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

            //add recycle.bin folder and system volume information
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                //filter 
                if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)
                {
                    // For a root of C:\ this adds C:\$RECYCLE.BIN; Path.Combine supplies no extra
                    // separator because the root already ends with one.
                    FilteredFolders.Add(Path.Combine(drive.RootDirectory.FullName, "$Recycle.Bin").ToUpper());
                    FilteredFolders.Add(Path.Combine(drive.RootDirectory.FullName, "System Volume Information").ToUpper());
                }
            }
        }

        /// <summary>
        /// Group rows are excluded, so the count matches the rows that OnTimer and the size helpers
        /// actually read.
        /// </summary>
        private int GetCurrentScanTargetNumber()
        {
            int scanTargetNum = 0;
            foreach (ScanProgressItem progressItem in ScanProgressList)
            {
                if (!progressItem.IsGroup)
                {
                    scanTargetNum++;
                }
            }
            return scanTargetNum;
        }

        //used for single large file finder, called by BCController
        public void StartScan(ScanMode mode = ScanMode.Individule)
        {
            // Single-target path: the same setup as Scan but without raising TaskEvent, and
            // ScanMgr.ScanTopSizeFiles is started after the mode is set.
            ProgressPercent = 0;
            _curScanTargetNum = GetCurrentScanTargetNumber();
            InitScanTargetSizeAcumulateStatus();
            _timer.Start();
            TaskScanMode = mode;
            ScanMgr.ScanTopSizeFiles();
        }

        /// <summary>
        /// Only concrete ScanTarget entries that are still Running are changed, so finished targets
        /// keep their Finish state.
        /// </summary>
        private void ModifyScanningTargetState(UserTaskState state)
        {
            foreach (IScanTarget target in ScanTargetList)
            {
                if (target is ScanTarget && target.State == UserTaskState.Running)
                {
                    target.State = state;
                }
            }
        }

        /// <summary>
        /// Resets the progress list to the default: each non-group Favourite target whose path is
        /// the system drive root is selected and added, and every target that fails the path or
        /// type test is deselected.
        /// </summary>
        public void InitDefaultScanProgressList()
        {
            ScanProgressList.Clear();

            // %SYSTEMDRIVE% expands to a form such as C:, so the appended separator gives C:\,
            // which is compared in upper case against each stored path.
            string defaultDrive = System.Environment.ExpandEnvironmentVariables("%SYSTEMDRIVE%") + "\\";

            foreach (IScanTarget target in ScanTargetList)
            {
                // A Favourite group whose path matches the root is neither added nor deselected;
                // it keeps its current IsSelected value.
                if (target.TargetType == (int)ScanTargetType.Favourite
                    && defaultDrive.ToUpper().Equals(target.FullPath.ToUpper()))
                {
                    if (!target.IsGroup)
                    {
                        target.IsSelected = true;
                        ScanProgressItem item = new ScanProgressItem();
                        item.TargetName = target.Name;
                        item.IsGroup = target.IsGroup;
                        item.State = target.State;
                        item.ScanSize = target.ScanSize;
                        item.Path = target.FullPath;
                        item.Target = target as ScanTarget;
                        ScanProgressList.Add(item);
                    }
                }
                else
                {
                    target.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds ScanProgressList from the user's selection. A selected target, group or not,
        /// gets one row, and an unselected group gets one group row if at least one of its members
        /// is selected.
        /// </summary>
        public void InitScanProgressList()
        {
            ScanProgressList.Clear();
            if (ScanTargetList != null && ScanTargetList.Count > 0)
            {
                foreach (IScanTarget scanTarget in ScanTargetList)
                {
                    if (scanTarget.IsSelected == true)
                    {
                        ScanProgressItem item = new ScanProgressItem();
                        item.TargetName = scanTarget.Name;
                        item.IsGroup = scanTarget.IsGroup;
                        item.State = scanTarget.State;
                        item.ScanSize = scanTarget.ScanSize;
                        item.Target = scanTarget as ScanTarget;                            
                        ScanProgressList.Add(item);
                    }
                    else if (scanTarget.IsGroup)
                    {
                        // Rows from this branch leave Target unset. The size and progress code
                        // tolerates this only because it filters on IsGroup before reading Target.
                        foreach (IScanTarget target in scanTarget as ScanTargetGroup)
                        {
                            if (target.IsSelected == true)
                            {
                                ScanProgressItem item = new ScanProgressItem();
                                item.TargetName = scanTarget.Name;
                                item.IsGroup = scanTarget.IsGroup;
                                item.State = scanTarget.State;
                                item.ScanSize = scanTarget.ScanSize;
                                ScanProgressList.Add(item);
                                // break stops after the first selected member, so a group yields
                                // at most one row no matter how many of its members are selected.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether item's size is already counted through other. It is true when other's
        /// path is an ancestor of item's, or when both paths are equal and other comes earlier in
        /// targets. Both rows need a non-null Target.
        /// </summary>
        internal static bool IsCoveredByOtherTarget(IList<ScanProgressItem> targets, ScanProgressItem item, ScanProgressItem other)
        {
            // Upper-casing makes the match case-insensitive, and trimming trailing separators
            // turns C:\ into C: so roots and plain paths compare the same way.
            string path = item.Target.FullPath.ToUpper().TrimEnd('\\');
            string otherPath = other.Target.FullPath.ToUpper().TrimEnd('\\');
            if (path == otherPath)
            {
                // Duplicate targets: only the first one in the list accumulates size.
                return targets.IndexOf(other) < targets.IndexOf(item);
            }
            // Appending the separator keeps siblings apart: with otherPath C:\USERS,
            // C:\USERS\A\MUSIC is covered but C:\USERS2 is not. A drive root trims to C: and so
            // covers every path under C:\.
            return path.StartsWith(otherPath + "\\");
        }

        //init each scan target that to be scanned calc the scan size or not
        public void InitScanTargetSizeAcumulateStatus()
        {
            // Quadratic pass over the non-group rows. Each row starts with ScanSize reset to 0 and
            // counting enabled, and loses counting as soon as any other non-group row covers it.
            // For example, rows C:\Data, C:\Data\Video and a second C:\Data leave only the first
            // C:\Data counting.
            foreach (ScanProgressItem scanProgressItem in ScanProgressList)
            {
                if (!scanProgressItem.IsGroup)
                {
                    scanProgressItem.Target.IsCalculateScanSize = true;     //init value
                    scanProgressItem.Target.ScanSize = 0;
                    foreach (ScanProgressItem tempScanProgressItem in ScanProgressList)
                    {
                        if (!tempScanProgressItem.IsGroup
                            && scanProgressItem != tempScanProgressItem
                            && IsCoveredByOtherTarget(ScanProgressList, scanProgressItem, tempScanProgressItem))
                        {
                            scanProgressItem.Target.IsCalculateScanSize = false;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the checked entries of the displayed list for the current filter mode, so only
        /// rows the user can see are candidates.
        /// </summary>
        public List<FileObject> GetSelectedFiles()
        {
            List<FileObject> lstSelectedItem = new List<FileObject>();
            ObservableCollection<IFileObject> lstAllItems = null;

            switch (_filterMode)
            {
                case LargeFilesFilterMode.LargeFiles:
                    lstAllItems = LargeFilesList;
                    break;
                case LargeFilesFilterMode.Music:
                    lstAllItems = MusicFilesList;
                    break;
                case LargeFilesFilterMode.Video:
                    lstAllItems = VideoFilesList;
                    break;
                case LargeFilesFilterMode.Image:
                    lstAllItems = ImageFilesList;
                    break;
                case LargeFilesFilterMode.Apps:
                    lstAllItems = AppFilesList;
                    break;
                case LargeFilesFilterMode.Document:
                    lstAllItems = DocFilesList;
                    break;
                case LargeFilesFilterMode.Others:
                    lstAllItems = OthersFilesList;
                    break;

            }

            // The type test keeps entries that are not FileObject out of the result, so the
            // returned list can be shorter than the number of checked rows.
            foreach (IFileObject item in lstAllItems)
            {
                if (item is FileObject)
                {
                    if (item.IsSelected == true)
                    {
                        lstSelectedItem.Add(item as FileObject);
                    }
                }
            }

            return lstSelectedItem;
        }

        /// <summary>
        /// Walks the list from the end and passes each path that still exists as a file to
        /// SOLLATRAUtilities.DeleteFile. Directories and missing paths are passed over, and any
        /// exception is swallowed so one failure does not stop the rest.
        /// </summary>
        private void DeleteFilesByShellAPI(List<FileObject> lstFiles)
        {
            List<String> lstDirs = new List<string>();

            // save normal files and directories to be delete
            for (int i = lstFiles.Count - 1; i >= 0; i--)
            {
                FileObject item = lstFiles[i];

                string temp = item.FullPath;

                try
                {
                    //Is File
                    if (File.Exists(temp))
                    {
                        SOLLATRAUtilities.DeleteFile(temp, true);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Native function imported from MXCtxMnu.dll with ANSI string marshalling and the cdecl
        /// convention; the caller in this class reads neither its return value nor its ref outputs.
        /// </summary>
        [DllImport("MXCtxMnu.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern short NukeFiles( string filename, Int32 iNumLoops, ref Int32 iNumFilesShredded, ref double dblBytesFreed, IntPtr pProgressDlg);

        /// <summary>
        /// Same walk as DeleteFilesByShellAPI, but each existing file goes to NukeFiles with a loop
        /// count of 1 and no progress dialog handle (IntPtr.Zero).
        /// </summary>
        private void DeleteFilesByShredder(List<FileObject> lstFiles)
        {
            List<String> lstDirs = new List<string>();

            // save normal files and directories to be delete
            for (int i = lstFiles.Count - 1; i >= 0; i--)
            {
                FileObject item = lstFiles[i];
                string temp = item.FullPath;
                try
                {
                    //Is File
                    if (File.Exists(temp))
                    {
                        // The short loop count widens to Int32 implicitly. Whether the file was
                        // actually removed is judged afterwards by DeleteFiles through
                        // File.Exists.
                        short shLoops = 1;
                        Int32 iNumFilesShredded = 0;
                        double dblBytesFreed = 0;
                        NukeFiles(temp, shLoops, ref iNumFilesShredded , ref dblBytesFreed, IntPtr.Zero);
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Drops deleted files from the result sets, lowers the matching sizeScaned totals, and
        /// then refills the displayed lists. In LargeFiles mode the chosen set is the combined one,
        /// and each file also leaves the category set its extension maps to. In a category mode the
        /// combined set is updated as well, so both views agree.
        /// </summary>
        private void RefreshResultsList(List<FileObject> lstFiles)
        {
            SizeSortedSet set = null;
            switch (_filterMode)
            {
                case LargeFilesFilterMode.LargeFiles:
                    set = SizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Music:
                    set = MusicSizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Video:
                    set = VideoSizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Image:
                    set = ImageSizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Apps:
                    set = AppSizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Document:
                    set = DocumentSizeSortedFileSet;
                    break;
                case LargeFilesFilterMode.Others:
                    set = OtherSizeSortedFileSet;
                    break;
            }

            foreach (FileObject item in lstFiles)
            {
                set.Remove(item);
                set.sizeScaned -= item.Size;

                // For a combined-list deletion, the file type from the extension picks the
                // category set to update, and continue skips the category-mode branch.
                if (_filterMode == LargeFilesFilterMode.LargeFiles)
                {
                    switch (FileExtensionUtility.Utility.GetFileType(item.FullPath))
                    {
                        case (int)FileExtensionUtility.FileType.Music:
                            MusicSizeSortedFileSet.Remove(item);
                            MusicSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    	case (int)FileExtensionUtility.FileType.Video:
                            VideoSizeSortedFileSet.Remove(item);
                            VideoSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    	case (int)FileExtensionUtility.FileType.Image:
                            ImageSizeSortedFileSet.Remove(item);
                            ImageSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    	case (int)FileExtensionUtility.FileType.Application:
                            AppSizeSortedFileSet.Remove(item);
                            AppSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    	case (int)FileExtensionUtility.FileType.Document:
                            DocumentSizeSortedFileSet.Remove(item);
                            DocumentSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    	case (int)FileExtensionUtility.FileType.Other:
                            OtherSizeSortedFileSet.Remove(item);
                            OtherSizeSortedFileSet.sizeScaned -= item.Size;
                            break;
                    }
                    continue;
                }
                else
                {
                    // For a category-mode deletion, the combined total always drops by the file's
                    // size, but the file is removed only if the combined set holds it.
                    SizeSortedFileSet.sizeScaned -= item.Size;

                    if (SizeSortedFileSet.Contains(item))
                    {
                        SizeSortedFileSet.Remove(item);
                    }
                }
            }

            // The lists are refilled from the updated sets, and ProgressInfo then reports the new
            // combined total.
            FillScanResults();
            ProgressInfo = "Total " + DiagnoseUtility.GetSizeDescription(SizeSortedFileSet.sizeScaned, 2) + " Scanned";
        }

        /// <summary>
        /// Deletion happens first; then the summed Size of every listed file that is gone is
        /// recorded as freed space and those files leave the result lists.
        /// </summary>
        public void DeleteFiles(List<FileObject> lstFiles, bool bShreded = true)
        {
            if (bShreded)
            {
                DeleteFilesByShredder(lstFiles);
            }
            else
            {
                DeleteFilesByShellAPI(lstFiles);
            }

            // Success is judged by whether the path still exists, because both delete helpers
            // swallow errors. A file that survives is neither counted as freed nor removed from
            // the results.
            List<FileObject> deletedFiles = lstFiles.FindAll(file => !File.Exists(file.FullPath));
            long deletedSize = 0;
            // For example, with files of 300 and 500 bytes where only the first is removed, 300 is
            // recorded.
            foreach (FileObject file in deletedFiles)
            {
                deletedSize += file.Size;
            }

            // The freed total is added to the current history through MainViewModel even when it
            // is 0.
            MainViewModel.MainVM.CurrentHistory.AddSpaceSavedByLargeFiles(deletedSize);
            RefreshResultsList(deletedFiles);
        }

        /// <summary>
        /// Sums the music size of every non-group target that still counts its own size, so a
        /// folder nested in another selected folder adds nothing. IsScanOver uses this helper and
        /// the five below it to reset the category totals.
        /// </summary>
        private long GetMusicFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.MusicSize;
                }
            }
            return size;
        }

        private long GetVideoFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.VideoSize;
                }
            }
            return size;
        }

        private long GetImageFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.ImageSize;
                }
            }
            return size;
        }

        private long GetAppFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.AppSize;
                }
            }
            return size;
        }

        private long GetDocumentFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.DocSize;
                }
            }
            return size;
        }

        private long GetOtherFilesTotalSize()
        {
            long size = 0;
            foreach (ScanProgressItem item in ScanProgressList)
            {
                if (!item.IsGroup && item.Target.IsCalculateScanSize)
                {
                    size += item.Target.OtherSize;
                }
            }
            return size;
        }

        /// <summary>
        /// Builds one CategoryItem per file category from the sizeScaned totals, each paired with a
        /// bar image from the application's pack resources; the combined set has no entry. Reading
        /// CategoryList here does not recurse, because its lazy getter assigns the field before
        /// calling this method.
        /// </summary>
        public void FillCategoryList()
        {
            CategoryList.Clear();
            CategoryItem musicCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_MUSIC,
                MusicSizeSortedFileSet.sizeScaned,
                new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarMusic.png"));
            CategoryList.Add(musicCategory);

            CategoryItem videoCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_VIDEO,
                VideoSizeSortedFileSet.sizeScaned,
                new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarVideo.png"));
            CategoryList.Add(videoCategory);

            CategoryItem imageCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_IMAGE,
                ImageSizeSortedFileSet.sizeScaned,
                new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarImage.png"));
            CategoryList.Add(imageCategory);

            CategoryItem appCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_APP,
                AppSizeSortedFileSet.sizeScaned,
                new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarApp.png"));
            CategoryList.Add(appCategory);

            CategoryItem documentCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_DOCUMENT,
               DocumentSizeSortedFileSet.sizeScaned,
               new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarDocument.png"));
            CategoryList.Add(documentCategory);

            CategoryItem otherCategory = new CategoryItem(Resources.IDS_CATEGORYBAR_OTHER,
              OtherSizeSortedFileSet.sizeScaned,
              new Uri("pack://application:,,,/SOLLATRA;component/Resources/Images/HorizontalBarOther.png"));
            CategoryList.Add(otherCategory);
        }

        /// <summary>
        /// For each of the seven sets, copies the set in reverse of its own order into a new
        /// collection, clears the bound list, and adds at most DisplayAmount entries. For example,
        /// a set of 150 entries fills its list with 100, while a set of 40 fills it with all 40.
        /// </summary>
        public void FillScanResults()
        {
            int filterCount = 0;
            //LargeFilesList Tab
            ObservableCollection<IFileObject> reversed = new ObservableCollection<IFileObject>(SizeSortedFileSet.Reverse());
            LargeFilesList.Clear();
            foreach (IFileObject file in reversed)
            {
                if (filterCount >= DisplayAmount)
                {
                    break;
                }
                LargeFilesList.Add(file);
                filterCount++;
            }

            //Music Tab
            filterCount = 0;
            ObservableCollection<IFileObject> reversedMusic = new ObservableCollection<IFileObject>(MusicSizeSortedFileSet.Reverse());
            MusicFilesList.Clear();
            foreach (IFileObject file in reversedMusic)
            {
                if (filterCount >= DisplayAmount)
                {
                    break;
                }
                MusicFilesList.Add(file);
                filterCount++;
            }

            //Video Tab
            filterCount = 0;
            ObservableCollection<IFileObject> reversedVideo = new ObservableCollection<IFileObject>(VideoSizeSortedFileSet.Reverse());
            VideoFilesList.Clear();
            foreach (IFileObject file in reversedVideo)
            {
                if (filterCount >= DisplayAmount)
                {
                    break;
                }
                VideoFilesList.Add(file);
                filterCount++;
            }

            //Image Tab
            filterCount = 0;
            ObservableCollection<IFileObject> reversedImages = new ObservableCollection<IFileObject>(ImageSizeSortedFileSet.Reverse());
            ImageFilesList.Clear();
            foreach (IFileObject file in reversedImages)
            {
                if (filterCount >= DisplayAmount)
                {
                    break;
                }
                ImageFilesList.Add(file);
                filterCount++;
            }

            //Apps Tab
            filterCount = 0;
            ObservableCollection<IFileObject> reversedApps = new ObservableCollection<IFileObject>(AppSizeSortedFileSet.Reverse());
            AppFilesList.Clear();
            foreach (IFileObject file in reversedApps)
            {
                if (filterCount >= DisplayAmount)
                {
                    break;
                }
                AppFilesList.Add(file);
                filterCount++;
            }

            //Documents Tab
            {
                filterCount = 0;
                ObservableCollection<IFileObject> reversedDocs = new ObservableCollection<IFileObject>(DocumentSizeSortedFileSet.Reverse());
                DocFilesList.Clear();
                foreach (IFileObject file in reversedDocs)
                {
                    if (filterCount >= DisplayAmount)
                    {
                        break;
                    }
                    DocFilesList.Add(file);
                    filterCount++;
                }
            }

            //Other Tab
            {
                filterCount = 0;
                ObservableCollection<IFileObject> reversedDocs = new ObservableCollection<IFileObject>(OtherSizeSortedFileSet.Reverse());
                OthersFilesList.Clear();
                foreach (IFileObject file in reversedDocs)
                {
                    if (filterCount >= DisplayAmount)
                    {
                        break;
                    }
                    OthersFilesList.Add(file);
                    filterCount++;
                }
            }
        }

        /// <summary>
        /// GetSelectedFiles and RefreshResultsList both read this value, so it has to match the
        /// list the user is working in before either is called.
        /// </summary>
        public void SetFilterMode(LargeFilesFilterMode mode)
        {
            _filterMode = mode;
        }

        /// <summary>
        /// Clears all results before rebuilding the progress list from the current selection.
        /// </summary>
        public void InitScan()
        {
            ClearResult4TopSize();
            InitScanProgressList();
        }

        /// <summary>
        /// Delegates to the scan target table's own database update; the finalizer also calls this.
        /// </summary>
        public void StoreScanTargetScanToDataBase()
        {
            ScanTargetList.UpdateTargetStatusToDataBase(0);
        }

        /// <summary>
        /// Exact, case-insensitive path match against the entries ScanTargetList enumerates.
        /// Trailing separators are not normalized, so C:\Data and C:\Data\ do not match.
        /// </summary>
        public bool IsExistOnScanTarget(string path)
        {
            foreach (IScanTarget scanTarget in ScanTargetList)
            {
                if (path.ToUpper().Equals(scanTarget.FullPath.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Instance
        /// <summary>
        /// Backing field for the shared instance, which LargeFilesVM creates on first read and
        /// returns afterwards. Because the constructor is private, that getter is the only way to
        /// obtain one.
        /// </summary>
        private static LargeFilesFinderViewModel _largeFilesVM;
        /// <summary>
        /// Initializes a new instance of the <see cref="LargeFilesFinderViewModel"/> class.
        /// </summary>
        public static LargeFilesFinderViewModel LargeFilesVM
        {
            get
            {
                if (null == _largeFilesVM)
                {
                    _largeFilesVM = new LargeFilesFinderViewModel();
                }
                return _largeFilesVM;
            }
        }

        private void InitDefaultScanTargetsList()
        {
             InitDefaultScanProgressList();
        }

        /// <summary>
        /// Creates the seven result sets with KeepAmount, sets the initial Ready and Waiting states
        /// and the Individule mode, and builds the polling timer. The timer is not started until a
        /// scan begins.
        /// </summary>
        private LargeFilesFinderViewModel()
        {
            SizeSortedFileSet = new SizeSortedSet(KeepAmount);
            MusicSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            VideoSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            ImageSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            AppSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            DocumentSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            OtherSizeSortedFileSet = new SizeSortedSet(KeepAmount);
            // Going through the setter with false only stores the flag and raises PropertyChanged;
            // the finish branch does not run.
            IsScanOver = false;

            TaskState = LargeFilesTaskState.Ready;
            State = UserTaskState.Waiting;

            TaskScanMode = ScanMode.Individule;

            _filterMode = LargeFilesFilterMode.LargeFiles;

            if (ScanTargetListByDefault == null)
            {
                ScanTargetListByDefault = new List<IScanTarget>();
            }

            _timer = new Timer(100);
            _timer.Elapsed += OnTimer;
        }

        /// <summary>
        /// Finalizer that writes the scan target status back through StoreScanTargetScanToDataBase
        /// when the instance is collected.
        /// </summary>
        ~LargeFilesFinderViewModel()
        {
            StoreScanTargetScanToDataBase();
        }

        /// <summary>
        /// Refreshes each non-group row from its target and sums sizes only for rows whose target
        /// still counts. It then updates the progress and summary text and nudges ProgressPercent
        /// toward the thread-based estimate.
        /// </summary>
        private void OnTimer(object sender, ElapsedEventArgs e)
        {
            // Stopping first and restarting at the end keeps ticks from overlapping while this one
            // runs. Returning early when no target is counted leaves the timer stopped.
            _timer.Stop();
            int scanTargetNum = _curScanTargetNum;
            if ( scanTargetNum == 0 )
            {
                return;
            }

            int finishedTaskNumber = 0;
            long scanSize = 0;
            foreach (ScanProgressItem progressItem in ScanProgressList) 
            {
                if (!progressItem.IsGroup)
                {
                    progressItem.State = progressItem.Target.State;
                    progressItem.ScanSize = progressItem.Target.ScanSize;
                    // Nested or duplicate targets are skipped here so their bytes are not added to
                    // the total twice.
                    if ( progressItem.Target.IsCalculateScanSize )
                        scanSize += progressItem.ScanSize;
                    if (progressItem.State == UserTaskState.Finish)
                    {
                        finishedTaskNumber++;
                    }
                }
            }


            ProgressInfo = String.Format(Resources.IDS_TEXT_LARGEFILE_PROGRESSINFO,
                DiagnoseUtility.GetSizeDescription(scanSize, 2));
            ScanResultSummary = String.Format(Resources.IDS_TEXT_SCANRESULTSUMMARY_LARGEFORMAT,
                SOLLATRAUtilities.FormatBytes((ulong)scanSize));
            int threadNum = 0;
            int targetNumber = ScanMgr.GetTaskCount(ScanThreadType.ScanTopSizeThread, out threadNum);
            // With GetTaskCount returning 1 and threadNum at 4, this gives 100 - 1 * 100 / 4 = 75.
            // Integer division truncates, and when threadNum is 0 the estimate is 0.
            int percent = threadNum == 0 ? 0 : (DisplayAmount - targetNumber * DisplayAmount / threadNum);
            // ProgressPercent moves up by only 1 per tick toward the estimate and never moves
            // down. At 100 ms per tick, a climb from 0 to 75 takes about 7.5 seconds.
            if (percent > ProgressPercent)
            {
                ProgressPercent += 1;
            }
            _timer.Start();
        }
        #endregion

        #region Property
        /// <summary>
        /// The combined result set plus one set per category. Each keeps a running sizeScaned total
        /// that IsScanOver, RefreshResultsList and FillCategoryList read or adjust.
        /// </summary>
        public SizeSortedSet SizeSortedFileSet { get; private set; }
        public SizeSortedSet MusicSizeSortedFileSet { get; private set; }
        public SizeSortedSet VideoSizeSortedFileSet { get; private set; }
        public SizeSortedSet ImageSizeSortedFileSet { get; private set; }
        public SizeSortedSet AppSizeSortedFileSet { get; private set; }
        public SizeSortedSet DocumentSizeSortedFileSet { get; private set; }
        public SizeSortedSet OtherSizeSortedFileSet { get; private set; }

        /// <summary>
        /// Created on first read with argument 0 and reused afterwards; there is no setter, so the
        /// table is never replaced.
        /// </summary>
        public ScanTargetTable ScanTargetList
        {
            get
            {
                if (null == _scanTargetList)
                {
                    _scanTargetList = new ScanTargetTable(0);
                }
                return _scanTargetList;
            }
        }

        /// <summary>
        /// Created empty on first read. The setter can replace it, after which every scan helper
        /// works on the new collection.
        /// </summary>
        internal ObservableCollection<ScanProgressItem> ScanProgressList
        {
            get
            {
                if (_scanProgressList == null)
                {
                    _scanProgressList =
                       new ObservableCollection<ScanProgressItem>();
                }
                return _scanProgressList;
            }
            set
            {
                _scanProgressList = value;
            }
        }

        /// <summary>
        /// Built once on first read by InitFilteredFolders; there is no setter.
        /// </summary>
        public System.Collections.Generic.HashSet<string> FilteredFolders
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
        /// Unlike FilteredFolders, these paths keep their original case, and HashSet&lt;string&gt;
        /// with the default comparer matches case-sensitively.
        /// </summary>
        public System.Collections.Generic.HashSet<string> CommonFolders
        {
            get
            {
                if (_commonFolders == null)
                {
                    _commonFolders = new HashSet<string>();
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                    //add windows7 user data music, video, pic directories
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
                    _commonFolders.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                }
                return _commonFolders;
            }
        }

        /// <summary>
        /// Bound progress value that raises PropertyChanged on every set. Scan and StartScan reset
        /// it to 0, OnTimer moves it up by 1, and IsScanOver sets it to 100.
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
        /// Setting true is the finish step: category totals are recomputed from per-target sizes,
        /// progress is forced to 100, both task states become finished, the timer stops and
        /// TaskEvent reports Finish. Setting false only stores the flag and notifies.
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
                    //MusicFileList accumulate the music file size, so should re-init the variable
                    MusicSizeSortedFileSet.sizeScaned = GetMusicFilesTotalSize();
                    VideoSizeSortedFileSet.sizeScaned = GetVideoFilesTotalSize();
                    ImageSizeSortedFileSet.sizeScaned = GetImageFilesTotalSize();
                    AppSizeSortedFileSet.sizeScaned = GetAppFilesTotalSize();
                    DocumentSizeSortedFileSet.sizeScaned = GetDocumentFilesTotalSize();
                    OtherSizeSortedFileSet.sizeScaned = GetOtherFilesTotalSize();
                    // The combined total is the sum of the six category totals; for example, 2 GB
                    // of music, 5 GB of video and nothing else gives 7 GB.
                    SizeSortedFileSet.sizeScaned = MusicSizeSortedFileSet.sizeScaned
                        + VideoSizeSortedFileSet.sizeScaned
                        + ImageSizeSortedFileSet.sizeScaned
                        + AppSizeSortedFileSet.sizeScaned 
                        + DocumentSizeSortedFileSet.sizeScaned
                        + OtherSizeSortedFileSet.sizeScaned;

                    ProgressPercent = 100;
                    State = UserTaskState.Finish;
                    TaskState = LargeFilesTaskState.ScanFinish;
                    // Stopping the timer here ends the polling loop, which OnTimer would otherwise
                    // keep restarting.
                    _timer.Stop();
                    if (TaskEvent != null)
                    {
                        TaskEvent(this, new TaskEventArgs(UserTaskState.Finish));
                    }
                }

                OnPropertyChanged("IsScanOver");
            }
        }

        /// <summary>
        /// The first read builds the list from the current totals; later reads return it unchanged
        /// until FillCategoryList is called again.
        /// </summary>
        public List<CategoryItem> CategoryList
        {
            get
            {
                if (_categoryList == null)
                {
                    _categoryList = new List<CategoryItem>();
                    FillCategoryList();
                }
                return _categoryList;
            }
            set
            {
                _categoryList = value;
            }
        }

        public string ProgressInfo
        {
            get
            {
                return _progressInfo;
            }
            set
            {
                _progressInfo = value;
                OnPropertyChanged("ProgressInfo");
            }
        }

        /// <summary>
        /// Each displayed list is created on first read and refilled in place by FillScanResults;
        /// assigning a new collection through the setter raises no notification.
        /// </summary>
        public ObservableCollection<IFileObject> LargeFilesList
        {
            get
            {
                if (_largeFilesList == null)
                {
                    _largeFilesList = new ObservableCollection<IFileObject>();
                }
                return _largeFilesList;
            }
            set
            {
                _largeFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> MusicFilesList
        {
            get
            {
                if (_musicFilesList == null)
                {
                    _musicFilesList = new ObservableCollection<IFileObject>();
                }
                return _musicFilesList;
            }
            set
            {
                _musicFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> VideoFilesList
        {
            get
            {
                if (_videoFilesList == null)
                {
                    _videoFilesList = new ObservableCollection<IFileObject>();
                }
                return _videoFilesList;
            }
            set
            {
                _videoFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> ImageFilesList
        {
            get
            {
                if (_imageFilesList == null)
                {
                    _imageFilesList = new ObservableCollection<IFileObject>();
                }
                return _imageFilesList;
            }
            set
            {
                _imageFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> AppFilesList
        {
            get
            {
                if (_appFilesList == null)
                {
                    _appFilesList = new ObservableCollection<IFileObject>();
                }
                return _appFilesList;
            }
            set
            {
                _appFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> DocFilesList
        {
            get
            {
                if (_docFilesList == null)
                {
                    _docFilesList = new ObservableCollection<IFileObject>();
                }
                return _docFilesList;
            }
            set
            {
                _docFilesList = value;
            }
        }

        public ObservableCollection<IFileObject> OthersFilesList
        {
            get
            {
                if (_othersFilesList == null)
                {
                    _othersFilesList = new ObservableCollection<IFileObject>();
                }
                return _othersFilesList;
            }
            set
            {
                _othersFilesList = value;
            }
        }

        /// <summary>
        /// Bound flag that raises PropertyChanged on every set.
        /// </summary>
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
        #endregion
    }
}

/*
 * Runs one background worker that keeps taking a task of its ScanType from ScanManager.ScanMgr and
 * carrying it out. Tasks walk folders for size, name or top-size scans, hash the files of a group,
 * fill fuzzy dictionaries, or add groups to a duplicate collection. Folder scans do not recurse:
 * each subfolder is queued back to ScanManager as a new task of the same kind, and then the files
 * of the current folder are added to the target object the task carries. Start, Stop, Suspend and
 * Resume drive the worker through two int flags and two manual-reset events, and every task
 * handler, directly or through its scan routine, polls the flags and returns early when either is
 * set. When it is suspended or has no task, the worker waits on the events and wakes at least
 * every 64 seconds to look again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using SOLLATRA.Data;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;

namespace SOLLATRA
{
    class DFScanThread
    {
        /// <summary>
        /// Passed to ScanManager.ScanMgr.GetTask each time the worker asks for work.
        /// </summary>
        public ScanThreadType ScanType { get; set; }

        /// <summary>
        /// Set by Stop to wake a waiting worker. The worker resets it when it leaves through a
        /// wait, and Start resets it before making a new thread, because a worker that left through
        /// the loop test leaves it set.
        /// </summary>
        private ManualResetEventSlim _stopEvent;

        /// <summary>
        /// Set by Resume. It is manual-reset, so a Set made while the worker is busy stays
        /// signalled; the next wait in ScanProc returns at once, and the worker resets the event
        /// and polls again.
        /// </summary>
        private ManualResetEventSlim _resumeEvent;

        /// <summary>
        /// Replaced by Start once it has run to its end, since a Thread object can be started only
        /// once.
        /// </summary>
        private Thread _scanThread;

        /// <summary>
        /// The task being handled. It is overwritten by every GetTask call, including with null.
        /// </summary>
        private BaseTask _task;


        /// <summary>
        /// 1: 暂停线程
        /// 0: 恢复工作
        /// </summary>
        private int _suspendFlag;

        /// <summary>
        /// 1: 停止线程任务
        /// 0: 不停止线程任务
        /// </summary>
        private int _stopFlag;

        /// <summary>
        /// Hashing helper owned by this worker and used only by DoCalculateHashTask.
        /// </summary>
        private MD5Crypto _fileUtility;

        /// <summary>
        /// 1 while a task is being handled and 0 while waiting. It is written with Interlocked and
        /// read by IsRunning.
        /// </summary>
        private int _isRunning;

        /// <summary>
        /// Files smaller than this are left out of every scan result; the default of 1 drops
        /// zero-length files. Top-size scans still count such files in AddScannedSize. The value is
        /// static, so it is shared by every worker.
        /// </summary>
        public static long MinFileSizeInBytes = 1L;

        /// <summary>
        /// Creates the thread without starting it. It is a background thread, so it does not keep
        /// the process alive, and it runs below normal priority.
        /// </summary>
        public DFScanThread(ScanThreadType type)
        {
            this.ScanType = type;
            _scanThread = new Thread( ScanProc );
            _scanThread.IsBackground = true;
            _scanThread.Priority = ThreadPriority.BelowNormal;
            _stopEvent = new ManualResetEventSlim( false );
            _resumeEvent = new ManualResetEventSlim( false );
            _fileUtility = new MD5Crypto();

            _task = null;
            _suspendFlag = 0;
            _stopFlag = 0;
        }

        public bool IsRunning
        {
            get { return _isRunning == 1; }
        }

        /// <summary>
        /// On a live thread this is just a Resume. Otherwise it clears the stop flag and starts the
        /// thread. A thread that has already run to its end is replaced first, because starting a
        /// stopped Thread throws; a never-started thread is Unstarted and is used as it is.
        /// </summary>
        public void Start()
        {
            if (_scanThread.IsAlive)
            {
                this.Resume();
            }
            else
            {
                _stopFlag = 0;
                if ((_scanThread.ThreadState & ThreadState.Stopped) != 0)
                {
                    _scanThread = new Thread( ScanProc );
                    _scanThread.IsBackground = true;
                    _scanThread.Priority = ThreadPriority.BelowNormal;
                    _stopEvent.Reset();
                }
                _scanThread.Start();
            }
        }

        /// <summary>
        /// Does nothing if the worker is not alive. The flag ends the loop and makes a running task
        /// return at its next check, and the event wakes a waiting worker. Stop does not wait for
        /// the thread to end.
        /// </summary>
        public void Stop()
        {
            if (_scanThread.IsAlive)
            {
                Interlocked.Exchange( ref _stopFlag, 1 );
                _stopEvent.Set();
            }
        }

        public void Suspend()
        {
            // Only sets the flag. A running task notices it between folders or files and returns
            // early, and the worker then waits in ScanProc.
            Interlocked.Exchange( ref _suspendFlag, 1 );
        }

        public void Resume()
        {
            Interlocked.Exchange( ref _suspendFlag, 0 );
            // Wakes a worker waiting in ScanProc, whether it is suspended or idle with no task.
            _resumeEvent.Set();
        }

        /// <summary>
        /// Each pass checks the suspend flag first, then asks for a task. Both waits take the
        /// resume or stop event and return 0, 1, or WaitHandle.WaitTimeout after 64 seconds; on a
        /// timeout neither branch runs and the loop checks the flags again. A task of a type not
        /// listed below is fetched and dropped.
        /// </summary>
        private void ScanProc()
        {
            while (_stopFlag == 0)
            {
                if (_suspendFlag == 1)
                {
                    // Marked not running before blocking, so IsRunning is false while suspended.
                    Interlocked.Exchange( ref _isRunning, 0 );
                    int index = WaitHandle.WaitAny( new WaitHandle[2] { _resumeEvent.WaitHandle, _stopEvent.WaitHandle }, 64 * 1000 );

                    if (index == 0)
                    {
                        // Reset so the next wait blocks again instead of returning at once.
                        _resumeEvent.Reset();
                        continue;
                    }
                    else if (index == 1)
                    {
                        // Reset so that a later Start with a fresh thread begins with the event
                        // clear.
                        _stopEvent.Reset();
                        return;
                    }
                }
                else
                {
                    // A task that returned early on suspend or stop is not picked up again by this
                    // loop; the next pass fetches a new one.
                    _task = ScanManager.ScanMgr.GetTask(this.ScanType);

                    // With no task, the worker sleeps until Resume, Stop or the 64-second timeout,
                    // then asks again.
                    if (_task == null)
                    {
                        Interlocked.Exchange( ref _isRunning, 0 );
                        int index = WaitHandle.WaitAny( new WaitHandle[2] { _resumeEvent.WaitHandle, _stopEvent.WaitHandle }, 64 * 1000 );

                        if (index == 0)
                        {
                            _resumeEvent.Reset();
                            continue;
                        }
                        else if (index == 1)
                        {
                            _stopEvent.Reset();
                            return;
                        }
                    }
                    else
                    {
                        // Set before the handler runs, and left at 1 until the worker next waits.
                        Interlocked.Exchange(ref _isRunning, 1);

                        if (_task is ScanDiskTask)
                        {
                            this.DoScanDiskTask(_task as ScanDiskTask);
                        }
                        else if (_task is CalculateHashTask)
                        {
                            this.DoCalculateHashTask(_task as CalculateHashTask);
                        }
                        else if (_task is MakeDupCollectionTask)
                        {
                            this.DoMakeDupCollectionTask(_task as MakeDupCollectionTask);
                        }
                        else if (_task is TopSizeScanTask)
                        {
                            this.DoTopSizeScanTask(_task as TopSizeScanTask);
                        }
                        else if(_task is FuzzyScanDiskTask)
                        {
                            this.DoFuzzyScanDiskTask( _task as FuzzyScanDiskTask);
                        }
                        else if(_task is FuzzyInitDictTask)
                        {
                            this.DoFuzzyInitDictTask(_task as FuzzyInitDictTask);
                        }
                        else if(_task is FuzzyFillDictTask)
                        {
                            this.DoFuzzyFillDictTask(_task as FuzzyFillDictTask);
                        }
                        else if(_task is FuzzyMakeGroupTask)
                        {
                            this.DoFuzzyMakeGroupTask(_task as FuzzyMakeGroupTask);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SourceObject is the folder path, TargetObject the overall top-size set, the Target*
        /// properties the per-type sets, and scanTarget the progress object, which may be null.
        /// Returns without work when the path is empty or the overall set is missing.
        /// </summary>
        private void DoTopSizeScanTask(TopSizeScanTask task)
        {
            /*Get Parameters*/
            string scanPath = task.SourceObject as string;

            SizeSortedSet sortedSet = task.TargetObject as SizeSortedSet;
            SizeSortedSet musicSet = task.TargetMusic as SizeSortedSet;
            SizeSortedSet videoSet = task.TargetVideo as SizeSortedSet;
            SizeSortedSet imageSet = task.TargetImage as SizeSortedSet;
            SizeSortedSet appSet = task.TargetApp as SizeSortedSet;
            SizeSortedSet documentSet = task.TargetDocument as SizeSortedSet;
            SizeSortedSet otherSet = task.TargetOther as SizeSortedSet;

            ScanTarget targetTask = task.scanTarget as ScanTarget;

            if(string.IsNullOrEmpty(scanPath) || sortedSet == null)
            {
                return;
            }

            ScanDirectory4TopSize(scanPath, sortedSet, musicSet, videoSet, imageSet, appSet, documentSet, otherSet, targetTask);
        }

        /// <summary>
        /// Handles one folder. It queues a TopSizeScanTask for each subfolder that passes the
        /// filters, then offers each file to the overall set and to one per-type set. It returns at
        /// once, possibly part-way through the folder, when the suspend or stop flag is set.
        /// </summary>
        private void ScanDirectory4TopSize(string scanPath, SizeSortedSet sortedSet, SizeSortedSet musicSet, SizeSortedSet videoSet, SizeSortedSet imageSet, SizeSortedSet appSet, SizeSortedSet documentSet, SizeSortedSet otherSet, ScanTarget targetTask)
        {
            // Stays true only if no subfolder was queued. Such a leaf folder is the one that
            // checks whether the whole target has finished.
            bool scanFileOnly = true;

            try
            {
                if(_suspendFlag == 1 || _stopFlag == 1)
                {
                    return;
                }

                // Subfolders are queued instead of recursed into, so each folder becomes its own
                // task and the tree is shared out through ScanManager.
                foreach(string path in System.IO.Directory.EnumerateDirectories(scanPath))
                {
                    // An error on one subfolder skips only that subfolder. The outer catch covers
                    // a folder that cannot be listed at all, after which the file pass below still
                    // runs.
                    try
                    {
                        System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo( path );

                        // Reparse points such as junctions and symbolic links are not followed.
                        if( !SOLLATRAUtilities.IsReparsePoint( dInfo.Attributes ) )
                        {
                            // With HideSystemFolder off, every subfolder is queued. With it on, a
                            // folder is skipped if its upper-cased full path is in
                            // LargeFilesVM.FilteredFolders or its name is .svn in any case.
                            if( !SettingsVM.VM.HideSystemFolder )
                            {
                                ScanManager.ScanMgr.AddTask( new TopSizeScanTask( path, sortedSet, musicSet, videoSet, imageSet, appSet, documentSet, otherSet, targetTask ) );
                                scanFileOnly = false;
                            }
                            else if( !LargeFilesFinderViewModel.LargeFilesVM.FilteredFolders.Contains( path.ToUpper() ) && String.Compare( System.IO.Path.GetFileName( path ), ".svn", true ) != 0 )
                            {
                                ScanManager.ScanMgr.AddTask( new TopSizeScanTask( path, sortedSet, musicSet, videoSet, imageSet, appSet, documentSet, otherSet, targetTask ) );
                                scanFileOnly = false;
                            }
                        }
                    }
                    catch(Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                System.IO.DirectoryInfo diTop = new System.IO.DirectoryInfo(scanPath);

                foreach (System.IO.FileInfo fInfo in diTop.EnumerateFiles())
                {
                    // Checked per file, so a large folder can be left part-way; files already
                    // offered stay in the sets.
                    if (_suspendFlag == 1 || _stopFlag == 1) { return; }

                    try
                    {
                        int fileType = 6;

                        // With HideSystemFolder on, system files are skipped before they are
                        // counted or offered.
                        if ( SettingsVM.VM.HideSystemFolder && SOLLATRAUtilities.IsSystemFile(fInfo.Attributes))
                        {
                            continue;
                        }
                        else
                        {
                            fileType = FileExtensionUtility.Utility.GetFileType(fInfo.FullName);
                        }

                        if (targetTask != null)
                        {
                            // Every remaining file is counted here, before the size filter below,
                            // so scanned totals include files too small to be listed.
                            targetTask.AddScannedSize(fInfo.Length, fileType);
                        }

                        //Target Size-filter
                        if (fInfo.Length >= MinFileSizeInBytes)
                        {                          
                            // CanAdd is a quick check against the set's current smallest size
                            // before a FileObject is allocated; AddFileObject repeats its own
                            // check under its lock.
                            if (sortedSet.CanAdd(fInfo.Length))
                            {
                                sortedSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                            }

                            // GetFileType gives 1 to 5 for the named kinds, and any other value
                            // lands in otherSet. A file large enough is therefore offered both to
                            // the overall set and to exactly one per-type set.
                            switch (fileType)
                            {
                                case 1:     //ff_music
                                    if (musicSet.CanAdd(fInfo.Length))
                                    {
                                        musicSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;

                                case 2:     //ff_video
                                    if (videoSet.CanAdd(fInfo.Length))
                                    {
                                        videoSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;

                                case 3:     //ff_image
                                    if (imageSet.CanAdd(fInfo.Length))
                                    {
                                        imageSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;

                                case 4:     //ff_application
                                    if (appSet.CanAdd(fInfo.Length))
                                    {
                                        appSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;

                                case 5:     //ff_document
                                    if (documentSet.CanAdd(fInfo.Length))
                                    {
                                        documentSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;

                                default:
                                    if (otherSet.CanAdd(fInfo.Length))
                                    {
                                        otherSet.AddFileObject(new FileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length, fInfo.LastWriteTime));
                                    }
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Only leaf folders ask ScanManager whether every task of this target is done, and
                // mark it Finish if so. The check is skipped when the file pass returned early on
                // suspend or stop.
                if( targetTask != null && scanFileOnly)
                {
                    if( ScanManager.ScanMgr.IsTargetTaskCompleted( targetTask ) )
                    {
                        targetTask.State = UserTaskState.Finish;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SourceObject is the folder path and TargetObject the SizeDictionary. IsCalculateScanSize
        /// is passed on to each file add and to every subfolder task.
        /// </summary>
        private void DoScanDiskTask(ScanDiskTask task)
        {
            string scanPath = task.SourceObject as string;
            SizeDictionary sizeDict = task.TargetObject as SizeDictionary;

            if(string.IsNullOrEmpty(scanPath) || sizeDict == null)
            {
                return;
            }

            ScanDirectory(scanPath, sizeDict, task.IsCalculateScanSize);
        }

        /// <summary>
        /// Has the same shape as ScanDirectory4TopSize but serves the duplicate search. It queues
        /// subfolders as ScanDiskTasks, then adds each file of at least MinFileSizeInBytes to
        /// sizeDict. An error on one subfolder or file is swallowed and the rest carry on.
        /// </summary>
        private void ScanDirectory(string scanPath, SizeDictionary sizeDict, bool isCalculateScanSize)
        {
            try
            {
                if( _suspendFlag == 1 || _stopFlag == 1 )
                {
                    return;
                }

                foreach (string path in System.IO.Directory.EnumerateDirectories(scanPath))
                {
                    try
                    {
                        System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(path);

                        if (!SOLLATRAUtilities.IsReparsePoint(dInfo.Attributes))
                        {
                            // FilteredFolders counts only when HideSystemFolder is on, while
                            // FilteredSpecialFolders below always applies.
                            if (!SettingsVM.VM.HideSystemFolder || !DuplicatesFinderViewModel.DuplicatesVM.FilteredFolders.Contains(path.ToUpper()))
                            {
                                if( DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(path.ToUpper()) )
                                {
                                    continue;
                                }

                                // Besides a match on its full path above, a special folder listed
                                // by its upper-cased name alone is skipped wherever it sits.
                                string szFolderName = System.IO.Path.GetFileName( path.ToUpper() );
                                if (DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(szFolderName))
                                {
                                    continue;
                                }

                                ScanManager.ScanMgr.AddTask( new ScanDiskTask( path, sizeDict, isCalculateScanSize ) );
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                System.IO.DirectoryInfo diTop = new System.IO.DirectoryInfo(scanPath);

                foreach (System.IO.FileInfo fInfo in diTop.EnumerateFiles())
                {
                    if( _suspendFlag == 1 || _stopFlag == 1 )
                    {
                        return;
                    }

                    try
                    {
                        if (fInfo.Length >= MinFileSizeInBytes)
                        {
                            sizeDict.AddFileObject(new SmallFileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length), isCalculateScanSize);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pops files one at a time from the group and adds each to hashDict under its hash.
        /// Because popping removes them, a task that returns early on suspend or stop leaves the
        /// unhashed files in the group and the hashed ones out of it. A zero hash is not added, so
        /// such a file joins no hash group.
        /// </summary>
        private void DoCalculateHashTask(CalculateHashTask task)
        {
            SmallGroupObject sgObj = task.SourceObject as SmallGroupObject;
            HashDictionary hashDict = task.TargetObject as HashDictionary;

            if (hashDict == null || sgObj == null)
            {
                return;
            }

            while(true)
            {
                if( _suspendFlag == 1 || _stopFlag == 1 )
                {
                    return;
                }
                if (!sgObj.TryPop(out SmallFileObject sfObj))
                {
                    break;
                }
                System.Numerics.BigInteger hash = _fileUtility.GetHash(sfObj.FullPath);

                if (!hash.IsZero)
                {
                    hashDict.AddFileObject(hash, sfObj);
                }
            }
        }

        /// <summary>
        /// Adds the group to the duplicate collection in one call, unless a suspend or stop is
        /// pending, in which case this task adds nothing.
        /// </summary>
        private void DoMakeDupCollectionTask(MakeDupCollectionTask task)
        {
            SmallGroupObject sgObj = task.SourceObject as SmallGroupObject;
            DupObjectCollection dupColl = task.TargetObject as DupObjectCollection;

            if (dupColl == null || sgObj == null)
            {
                return;
            }

            if( _suspendFlag == 1 || _stopFlag == 1 )
            {
                return;
            }

            dupColl.Add(sgObj);
        }

        /// <summary>
        /// SourceObject is the folder path and TargetObject the NameDictionary that files are added
        /// to.
        /// </summary>
        private void DoFuzzyScanDiskTask(FuzzyScanDiskTask task)
        {
            string scanPath = task.SourceObject as string;
            NameDictionary nameDict = task.TargetObject as NameDictionary;

            if (string.IsNullOrEmpty(scanPath) || nameDict == null)
            {
                return;
            }

            this.FuzzyScanDirectory(scanPath, nameDict);
        }

        /// <summary>
        /// Walks one folder for the fuzzy search in the same way as ScanDirectory. Subfolders
        /// become FuzzyScanDiskTasks, and files of at least MinFileSizeInBytes go into nameDict.
        /// </summary>
        private void FuzzyScanDirectory(string scanPath, NameDictionary nameDict)
        {
            try
            {
                if (_suspendFlag == 1 || _stopFlag == 1)
                {
                    return;
                }

                foreach (string path in System.IO.Directory.EnumerateDirectories(scanPath))
                {
                    try
                    {
                        System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(path);

                        if (!SOLLATRAUtilities.IsReparsePoint(dInfo.Attributes))
                        {
                            // FilteredFolders counts only when HideSystemFolder is on.
                            if (!SettingsVM.VM.HideSystemFolder || !DuplicatesFinderViewModel.DuplicatesVM.FilteredFolders.Contains(path.ToUpper()))
                            {
                                // Unlike ScanDirectory, only the full path is checked against
                                // FilteredSpecialFolders, not the folder name alone.
                                if (!DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(path.ToUpper()))
                                {
                                    ScanManager.ScanMgr.AddTask(new FuzzyScanDiskTask(path, nameDict));
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                System.IO.DirectoryInfo diTop = new System.IO.DirectoryInfo(scanPath);

                foreach (System.IO.FileInfo fInfo in diTop.EnumerateFiles())
                {
                    if (_suspendFlag == 1 || _stopFlag == 1)
                    {
                        return;
                    }

                    try
                    {
                        if (fInfo.Length >= MinFileSizeInBytes)
                        {
                            nameDict.AddFileObject(new SmallFileObject(fInfo.Name, fInfo.DirectoryName, fInfo.Length));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds each key of the source collection to the fuzzy dictionary, checking the flags
        /// before every key; an early return leaves the keys added so far in place.
        /// </summary>
        private void DoFuzzyInitDictTask(FuzzyInitDictTask task)
        {
            ICollection<string> sKeys = task.SourceObject as ICollection<string>;
            FuzzyDictionary fDict = task.TargetObject as FuzzyDictionary;

            if( sKeys == null || fDict == null )
            {
                return;
            }

            foreach (string key in sKeys)
            {
                if( _suspendFlag == 1 || _stopFlag == 1 )
                {
                    return;
                }

                fDict.AddKey( key );
            }

        }

        /// <summary>
        /// Hands a whole file group to the fuzzy dictionary in one call. The flags are checked only
        /// before that call.
        /// </summary>
        private void DoFuzzyFillDictTask(FuzzyFillDictTask task)
        {
            SmallGroupObject sgObj = task.SourceObject as SmallGroupObject;
            FuzzyDictionary fDict = task.TargetObject as FuzzyDictionary;

            if( sgObj == null || fDict == null )
            {
                return;
            }

            if( _suspendFlag == 1 || _stopFlag == 1 )
            {
                return;
            }

            fDict.AddFileGroup( sgObj );
        }

        /// <summary>
        /// Adds the group to the collection just as DoMakeDupCollectionTask does, unless a suspend
        /// or stop is pending.
        /// </summary>
        private void DoFuzzyMakeGroupTask(FuzzyMakeGroupTask task)
        {
            SmallGroupObject sgObj = task.SourceObject as SmallGroupObject;
            DupObjectCollection dupColl = task.TargetObject as DupObjectCollection;

            if( dupColl == null || sgObj == null )
            {
                return;
            }

            if( _suspendFlag == 1 || _stopFlag == 1 )
            {
                return;
            }

            dupColl.Add( sgObj );
        }

    }
}

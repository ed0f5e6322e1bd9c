/*
 * Runs three kinds of file scan over one fixed pool of worker threads: exact duplicates, similar
 * names and largest files. Each stage of a scan has its own concurrent task queue. A scan method
 * first assigns each worker a role with InitThreadStatus, then starts the pool and queues one task
 * per eligible folder. AddTask wakes a role's workers when its queue goes from empty to non-empty,
 * and GetTask hands out the next task for a role. A DispatcherTimer drives CheckScanStatus, which
 * moves results from each shared dictionary into the next stage's queue and advances the
 * ScanStatus once a stage has drained, reassigning worker roles as it goes. UpdateStatus carries
 * out the side effects of entering each status, and StopScan suspends the workers and drops queued
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows.Threading;
using SOLLATRA.Data;
using System.IO;
using SOLLATRA.Utilities;

namespace SOLLATRA
{
    /// <summary>
    /// Only one instance exists, created lazily through ScanMgr; the private constructor means no
    /// other code can build a second worker pool or a second status timer.
    /// </summary>
    class ScanManager
    {
        #region Member Variables
        /// <summary>
        /// Signature for DupScanFinishEvent; the sender passed is always the manager itself.
        /// </summary>
        public delegate void DupScanFinishHandler(object sender);

        /// <summary>
        /// Fixed pool of ScanThreadCount workers built once in the constructor. A worker's ScanType
        /// is its current role, and InitThreadStatus and the Switch2 methods rewrite it between
        /// stages, so the same threads serve every stage of every scan type.
        /// </summary>
        private List<DFScanThread> _scanThreads;

        /// <summary>
        /// Backing field for the singleton; volatile so the unlocked first check in ScanMgr cannot
        /// observe a reference to a partly constructed instance.
        /// </summary>
        private static volatile ScanManager _scanTaskMgr;

        /// <summary>
        /// Disk-scan tasks for a duplicate scan. This queue and the next three are created in the
        /// constructor and replaced with empty ones by StopScan.
        /// </summary>
        private ConcurrentQueue<ScanDiskTask> _scanTaskQueue;

        /// <summary>
        /// Hashing tasks, fed by CheckScanStatus from size-duplicate stacks while a duplicate scan
        /// runs.
        /// </summary>
        private ConcurrentQueue<CalculateHashTask> _calHaskTaskQueue;

        /// <summary>
        /// Tasks that turn hash-duplicate stacks into entries of DFCollection.
        /// </summary>
        private ConcurrentQueue<MakeDupCollectionTask> _makeDupCollectionTaskQueue;

        /// <summary>
        /// One task per folder for the largest-files scan.
        /// </summary>
        private ConcurrentQueue<TopSizeScanTask> _topSizeScanTaskQueue;

        /// <summary>
        /// Number of ScanDiskTask items added since the last reset. GetTaskCount returns it next to
        /// the current queue length so a caller can work out how many have been taken; the other
        /// _max fields do the same for their own queues.
        /// </summary>
        private int _maxScanTasks;

        private int _maxCalcHashTasks;

        private int _maxDupCollTasks;

        private int _maxTopSizeTasks;

        /// <summary>
        /// The four fuzzy queues are not built in the constructor.
        /// InitThreadStatus(ScanType.ScanSimiliar) creates them, so it has to run before any fuzzy
        /// task is added, counted or taken.
        /// </summary>
        private ConcurrentQueue<FuzzyScanDiskTask> _fuzzyScanDiskTaskQueue;

        private ConcurrentQueue<FuzzyInitDictTask> _fuzzyInitDictTaskQueue;

        private ConcurrentQueue<FuzzyFillDictTask> _fuzzyFillDictTaskQueue;

        private ConcurrentQueue<FuzzyMakeGroupTask> _fuzzyMakeGroupTaskQueue;

        private int _maxFuzzyScanTasks;

        private int _maxFuzzyInitTasks;

        private int _maxFuzzyFillTasks;

        private int _maxFuzzyGroupTasks;

        /// <summary>
        /// Status poll timer with a 100 ms interval, created disabled. It ticks on the dispatcher
        /// of the thread that first read ScanMgr, so CheckScanStatus and every view-model update it
        /// triggers run on that thread.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Current stage of the running scan. CheckScanStatus also compares it with &lt; and &lt;=,
        /// so those tests depend on the declared order of the ScanStatus values.
        /// </summary>
        private ScanStatus _scanStatus;

        /// <summary>
        /// Counts timer ticks and is never reset; CheckScanStatus takes it modulo 4 and 7 so that
        /// its heavier work runs only on some ticks.
        /// </summary>
        private int _timerCount;
        #endregion Member Variables

        #region Event
        /// <summary>
        /// Raised by UpdateStatus when a duplicate scan or a similar-name scan finishes; a
        /// largest-files scan does not raise it.
        /// </summary>
        public event DupScanFinishHandler DupScanFinishEvent;
        #endregion Event

        #region Properties
        /// <summary>
        /// Double-checked locking: the common path reads the field without taking the lock, and the
        /// second null check inside the lock stops two threads that both saw null from building two
        /// instances.
        /// </summary>
        public static ScanManager ScanMgr
        {
            get
            {
                if (_scanTaskMgr == null)
                {
                    lock (_syncObj)
                    {
                        if (_scanTaskMgr == null)
                        {
                            _scanTaskMgr = new ScanManager();
                        }
                    }
                }
                return _scanTaskMgr;
            }
        }

        /// <summary>
        /// Pool size is ProcessorCount plus two, e.g. 10 workers on an 8-processor machine. Since
        /// ProcessorCount is at least 1 there are always at least 3 workers, which keeps the fixed
        /// indexes 0, 1 and Count - 2 used by the role assignments in range.
        /// </summary>
        static int ScanThreadCount = Environment.ProcessorCount + 2;
        /// <summary>
        /// Guards only the creation of the singleton in ScanMgr.
        /// </summary>
        static object _syncObj = new object();

        /// <summary>
        /// Set from the argument of ScanSimilarFiles before any of that scan's tasks are queued.
        /// </summary>
        public double NameSimilarPercent
        { get; set; }

        /// <summary>
        /// Set by each scan method; CheckScanStatus branches on it to decide which stage sequence
        /// to advance.
        /// </summary>
        public ScanType CurrentScanType
        {
            get;
            private set;
        }
        #endregion Properties

        #region Construction
        /// <summary>
        /// Builds the duplicate and largest-files queues and the worker pool, every worker starting
        /// in the ScanDiskThread role. The workers are created here but started by StartThreads,
        /// and the timer stays disabled until UpdateStatus enters a start status.
        /// </summary>
        private ScanManager()
        {
                _scanTaskQueue = new ConcurrentQueue<ScanDiskTask>();
                _calHaskTaskQueue = new ConcurrentQueue<CalculateHashTask>();
                _makeDupCollectionTaskQueue = new ConcurrentQueue<MakeDupCollectionTask>();
                _topSizeScanTaskQueue = new ConcurrentQueue<TopSizeScanTask>();

                _scanThreads = new List<DFScanThread>(ScanThreadCount);
                for (int i = 0; i < ScanThreadCount; i++)
                {
                    _scanThreads.Add(new DFScanThread(ScanThreadType.ScanDiskThread));
                }
            _timer = new DispatcherTimer(DispatcherPriority.Normal);
            _timer.Tick += CheckScanStatus;
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _timer.IsEnabled = false;
            _scanStatus = ScanStatus.Idle;
        }
        #endregion Constructor

        #region Threads Control
        /// <summary>
        /// Zeroes all eight task counters so progress is measured from this scan, then calls Start
        /// on every worker whatever its role. The scan methods call it after InitThreadStatus and
        /// before queuing; queuing first would let this reset erase counts for tasks already in the
        /// queues.
        /// </summary>
        public void StartThreads()
        {
            _maxScanTasks = 0;
            _maxCalcHashTasks = 0;
            _maxDupCollTasks = 0;
            _maxTopSizeTasks = 0;
            _maxFuzzyScanTasks = 0;
            _maxFuzzyInitTasks = 0;
            _maxFuzzyFillTasks = 0;
            _maxFuzzyGroupTasks = 0;

            foreach (var thread in _scanThreads)
            {
                thread.Start();
            }
        }

        /// <summary>
        /// Calls Stop on every worker regardless of its current role.
        /// </summary>
        public void StopThreads()
        {
            foreach (var thread in _scanThreads)
            {
                thread.Stop();
            }
        }

        /// <summary>
        /// Suspends every worker regardless of role; StopScan relies on it. Workers come back per
        /// role through ResumeThreads or the Switch2 methods.
        /// </summary>
        public void SuspendThreads()
        {
            foreach (var thread in _scanThreads)
            {
                thread.Suspend();
            }
        }

        /// <summary>
        /// Resumes only the workers whose current role equals threadType and leaves the rest alone.
        /// AddTask calls it when a queue receives its first task.
        /// </summary>
        public void ResumeThreads(ScanThreadType threadType)
        {
            foreach (DFScanThread thread in _scanThreads)
            {
                if (thread.ScanType == threadType)
                    thread.Resume();
            }
        }

        /// <summary>
        /// Closes the disk stage of a duplicate scan: each ScanDiskThread worker becomes a hashing
        /// worker and is resumed, while workers in other roles keep them. With 6 workers, 0-3 scan
        /// the disk, 4 makes collections and 5 hashes; afterwards 0-3 and 5 hash and 4 still makes
        /// collections.
        /// </summary>
        public void Switch2CalHash()
        {
            foreach (DFScanThread thread in _scanThreads)
            {
                if (thread.ScanType == ScanThreadType.ScanDiskThread)
                {
                    thread.ScanType = ScanThreadType.CalculateHashThread;
                    thread.Resume();
                }
            }
        }

        /// <summary>
        /// Moves every worker into the collection-making role. Only workers whose role actually
        /// changes are resumed here; the worker InitThreadStatus already put in that role is not.
        /// </summary>
        public void Switch2MakeDupCollection()
        {
            foreach (DFScanThread thread in _scanThreads)
            {
                if (thread.ScanType != ScanThreadType.MakeDupCollectionThread)
                {
                    thread.ScanType = ScanThreadType.MakeDupCollectionThread;
                    thread.Resume();
                }
            }
        }

        /// <summary>
        /// Makes every worker a fill worker, then gives worker 0 the group-making role so the group
        /// queue has a consumer while the rest fill the fuzzy dictionary. The loop only retypes;
        /// the two ResumeThreads calls after it wake both roles, including workers whose role did
        /// not change.
        /// </summary>
        public void Switch2FillFuzzyDictionary()
        {
            foreach (DFScanThread thread in _scanThreads)
            {
                if (thread.ScanType != ScanThreadType.FillFuzzyDictionaryThread)
                {
                    thread.ScanType = ScanThreadType.FillFuzzyDictionaryThread;
                }
            }
            _scanThreads[0].ScanType = ScanThreadType.MakeFuzzyGroupCollectionThread;
            ResumeThreads(ScanThreadType.FillFuzzyDictionaryThread);
            ResumeThreads(ScanThreadType.MakeFuzzyGroupCollectionThread);
        }

        /// <summary>
        /// Last fuzzy stage: every worker not yet in the group-making role is moved into it and
        /// resumed, so the whole pool, worker 0 included, drains the group queue.
        /// </summary>
        public void Switch2MakeFuzzyGroup()
        {
            foreach (DFScanThread thread in _scanThreads)
            {
                if (thread.ScanType != ScanThreadType.MakeFuzzyGroupCollectionThread)
                {
                    thread.ScanType = ScanThreadType.MakeFuzzyGroupCollectionThread;
                    thread.Resume();
                }
            }
        }

        /// <summary>
        /// Sets worker roles and per-scan state for the coming scan; each scan method calls it
        /// before StartThreads. A scan type with no case changes nothing.
        /// </summary>
        public void InitThreadStatus(ScanType scanType)
        {
            switch (scanType)
            {
                // Duplicate scan: all workers scan the disk except the last, which hashes from the
                // start, and the one before it, which builds collections from the start.
                // CheckScanStatus queues hashing and collection tasks during the disk stage, so
                // those two stages overlap the disk scan.
                case ScanType.ScanDuplicate:
                    _maxScanTasks = 0;
                    _maxCalcHashTasks = 0;
                    _maxDupCollTasks = 0;
                    _maxTopSizeTasks = 0;

                    foreach (DFScanThread thread in _scanThreads)
                    {
                        thread.ScanType = ScanThreadType.ScanDiskThread;
                    }
                    if (_scanThreads.Count > 1)
                        _scanThreads[_scanThreads.Count - 1].ScanType = ScanThreadType.CalculateHashThread;
                    if (_scanThreads.Count > 2)
                        _scanThreads[_scanThreads.Count - 2].ScanType = ScanThreadType.MakeDupCollectionThread;
                    break;
                // Similar-name scan: fresh fuzzy queues drop anything left from an earlier run.
                // Workers 0 and 1 start in the dictionary-init role so keys gathered by the
                // MakeNameDictionaryThread workers can be processed while the disk is still being
                // read.
                case ScanType.ScanSimiliar:
                    _fuzzyScanDiskTaskQueue = new ConcurrentQueue<FuzzyScanDiskTask>();
                    _fuzzyInitDictTaskQueue = new ConcurrentQueue<FuzzyInitDictTask>();
                    _fuzzyFillDictTaskQueue = new ConcurrentQueue<FuzzyFillDictTask>();
                    _fuzzyMakeGroupTaskQueue = new ConcurrentQueue<FuzzyMakeGroupTask>();

                    _maxFuzzyScanTasks = 0;
                    _maxFuzzyInitTasks = 0;
                    _maxFuzzyFillTasks = 0;
                    _maxFuzzyGroupTasks = 0;

                    //Reset ScanThread type
                    foreach (DFScanThread thread in _scanThreads)
                    {
                        thread.ScanType = ScanThreadType.MakeNameDictionaryThread;
                    }
                    _scanThreads[0].ScanType = ScanThreadType.InitFuzzyDictionaryThread;
                    _scanThreads[1].ScanType = ScanThreadType.InitFuzzyDictionaryThread;
                    break;
                // Largest-files scan: every worker takes folder tasks. This case resets no
                // counters; StartThreads, which the scan methods call next, does.
                case ScanType.ScanTopSize:
                    foreach (DFScanThread thread in _scanThreads)
                    {
                        thread.ScanType = ScanThreadType.ScanTopSizeThread;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each of these properties reports whether any worker in one role says it is running.
        /// CheckScanStatus pairs them with an empty-queue test, because an empty queue alone does
        /// not show that the last task taken has finished.
        /// </summary>
        public bool IsFuzzyScanDiskThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.MakeNameDictionaryThread)
                    {
                        if (thread.IsRunning == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsInitFuzzyDictThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.InitFuzzyDictionaryThread)
                    {
                        if (thread.IsRunning == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsFillFuzzyDictThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.FillFuzzyDictionaryThread)
                    {
                        if (thread.IsRunning == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsScanDiskThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.ScanDiskThread)
                    {
                        if (thread.IsRunning == true)
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsCalHashThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.CalculateHashThread)
                    {
                        if (thread.IsRunning == true)
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsMakeDupColectionThreadRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.ScanType == ScanThreadType.MakeDupCollectionThread)
                    {
                        if (thread.IsRunning == true)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks all workers regardless of role; the largest-files stage and the final fuzzy stage
        /// use it because every worker shares one role there.
        /// </summary>
        public bool IsThreadsRunning
        {
            get
            {
                foreach (DFScanThread thread in _scanThreads)
                {
                    if (thread.IsRunning)
                        return true;
                }
                return false;
            }
        }
        #endregion Thread Control

        #region Task Control
        /// <summary>
        /// All AddTask overloads follow the same pattern. Each counts the task with
        /// Interlocked.Increment, notes the queue length, enqueues, and resumes the role's workers
        /// only if the queue was empty before. Later tasks of the same batch do not resume them
        /// again.
        /// </summary>
        public void AddTask(FuzzyScanDiskTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxFuzzyScanTasks);

            // The length is read before Enqueue, so a count of 0 means this task is the one that
            // made the queue non-empty.
            int count = _fuzzyScanDiskTaskQueue.Count;
            _fuzzyScanDiskTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.MakeNameDictionaryThread);
            }
        }

        public void AddTask(FuzzyInitDictTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxFuzzyInitTasks);

            int count = _fuzzyInitDictTaskQueue.Count;
            _fuzzyInitDictTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.InitFuzzyDictionaryThread);
            }
        }

        public void AddTask(FuzzyFillDictTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxFuzzyFillTasks);

            int count = _fuzzyFillDictTaskQueue.Count;
            _fuzzyFillDictTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.FillFuzzyDictionaryThread);
            }
        }

        public void AddTask(FuzzyMakeGroupTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxFuzzyGroupTasks);

            int count = _fuzzyMakeGroupTaskQueue.Count;
            _fuzzyMakeGroupTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.MakeFuzzyGroupCollectionThread);
            }
        }

        /// <summary>
        /// Queued by ScanDuplicateFiles, one task per eligible folder.
        /// </summary>
        public void AddTask(ScanDiskTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxScanTasks);

            int count =  _scanTaskQueue.Count;
            _scanTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.ScanDiskThread);
            }
        }

        /// <summary>
        /// Queued by CheckScanStatus, one task per size-duplicate stack.
        /// </summary>
        public void AddTask(CalculateHashTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxCalcHashTasks);

            int count = _calHaskTaskQueue.Count;
            _calHaskTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.CalculateHashThread);
            }
        }

        /// <summary>
        /// Queued by CheckScanStatus, one task per hash-duplicate stack.
        /// </summary>
        public void AddTask(MakeDupCollectionTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxDupCollTasks);

            int count = _makeDupCollectionTaskQueue.Count;
            _makeDupCollectionTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.MakeDupCollectionThread);
            }
        }

        public void AddTask(TopSizeScanTask task)
        {
            System.Threading.Interlocked.Increment(ref _maxTopSizeTasks);

            int count = _topSizeScanTaskQueue.Count;
            _topSizeScanTaskQueue.Enqueue(task);
            if (count == 0)
            {
                ResumeThreads(ScanThreadType.ScanTopSizeThread);
            }
        }

        /// <summary>
        /// Returns how many tasks of a role are still queued and sets max to how many were added
        /// since the last reset. For example, 10 added with 3 left returns 3 with max 10, so 7 have
        /// been taken. A role with no case returns 0 with max 0.
        /// </summary>
        public int GetTaskCount(ScanThreadType threadType, out int max)
        {
            max = 0;
            switch (threadType)
            {
                case ScanThreadType.ScanDiskThread:
                    max = _maxScanTasks;
                    return _scanTaskQueue.Count;
                case ScanThreadType.CalculateHashThread:
                    max = _maxCalcHashTasks;
                    return _calHaskTaskQueue.Count;
                case ScanThreadType.MakeDupCollectionThread:
                    max = _maxDupCollTasks;
                    return _makeDupCollectionTaskQueue.Count;
                case ScanThreadType.ScanTopSizeThread:
                    max = _maxTopSizeTasks;
                    return _topSizeScanTaskQueue.Count;
                case ScanThreadType.MakeNameDictionaryThread:
                    max = _maxFuzzyScanTasks;
                    return _fuzzyScanDiskTaskQueue.Count;
                case ScanThreadType.InitFuzzyDictionaryThread:
                    max = _maxFuzzyInitTasks;
                    return _fuzzyInitDictTaskQueue.Count;
                case ScanThreadType.FillFuzzyDictionaryThread:
                    max = _maxFuzzyFillTasks;
                    return _fuzzyFillDictTaskQueue.Count;
                case ScanThreadType.MakeFuzzyGroupCollectionThread:
                    max = _maxFuzzyGroupTasks;
                    return _fuzzyMakeGroupTaskQueue.Count;
            }
            return 0;
        }
        /// <summary>
        /// Non-blocking: TryDequeue hands back the oldest task in the role's queue as a BaseTask,
        /// or null when that queue is empty or the role has no case.
        /// </summary>
        public BaseTask GetTask(ScanThreadType threadType)
        {
            ScanDiskTask scanDiskTask;
            CalculateHashTask calculateHashTask;
            MakeDupCollectionTask makeDupCollectionTask;
            TopSizeScanTask topSizeScanTask;
            FuzzyScanDiskTask fuzzyScanDiskTask;
            FuzzyInitDictTask fuzzyInitDictTask;
            FuzzyFillDictTask fuzzyFillDictTask;
            FuzzyMakeGroupTask fuzzyMakeGroupTask;
            switch (threadType)
            {
                case ScanThreadType.ScanDiskThread:
                    if (_scanTaskQueue.TryDequeue(out scanDiskTask))
                        return scanDiskTask;
                    break;
                case ScanThreadType.CalculateHashThread:
                    if (_calHaskTaskQueue.TryDequeue(out calculateHashTask))
                        return calculateHashTask;
                    break;
                case ScanThreadType.MakeDupCollectionThread:
                    if (_makeDupCollectionTaskQueue.TryDequeue(out makeDupCollectionTask))
                        return makeDupCollectionTask;
                    break;
                case ScanThreadType.ScanTopSizeThread:
                    if (_topSizeScanTaskQueue.TryDequeue(out topSizeScanTask))
                        return topSizeScanTask;
                    break;
                case ScanThreadType.MakeNameDictionaryThread:
                    if (_fuzzyScanDiskTaskQueue.TryDequeue(out fuzzyScanDiskTask))
                        return fuzzyScanDiskTask;
                    break;
                case ScanThreadType.InitFuzzyDictionaryThread:
                    if (_fuzzyInitDictTaskQueue.TryDequeue(out fuzzyInitDictTask))
                        return fuzzyInitDictTask;
                    break;
                case ScanThreadType.FillFuzzyDictionaryThread:
                    if (_fuzzyFillDictTaskQueue.TryDequeue(out fuzzyFillDictTask))
                        return fuzzyFillDictTask;
                    break;
                case ScanThreadType.MakeFuzzyGroupCollectionThread:
                    if (_fuzzyMakeGroupTaskQueue.TryDequeue(out fuzzyMakeGroupTask))
                        return fuzzyMakeGroupTask;
                    break;
                default:
                    break;
            }
            return null;
        }

        #endregion Task Control

        #region Scan Interface
        /// <summary>
        /// Starts a similar-name scan. It clears earlier fuzzy results, sets roles, starts the
        /// pool, then queues one name-gathering task per eligible folder. Skipped folders are:
        /// missing folders, reparse points, hidden system folders when that setting is on, and
        /// special folders. If nothing gets queued, the status goes straight to the finished state,
        /// so the finish event still fires.
        /// </summary>
        public void ScanSimilarFiles(double similarPercent)
        {
            try
            {
                this.NameSimilarPercent = similarPercent;

                SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearResult4FuzzyScan();

                CurrentScanType = ScanType.ScanSimiliar;

                InitThreadStatus(ScanType.ScanSimiliar);

                this.StartThreads();

                bool haveTasks = false;

                foreach (ScanProgressItem sp in SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ScanProgressList)
                {
                    if (Directory.Exists(sp.Path))
                    {
                        DirectoryInfo baseDirectory = new DirectoryInfo(sp.Path);
                        if (SOLLATRAUtilities.IsReparsePoint(baseDirectory.Attributes))
                        {
                            continue;
                        }
                        if (SOLLATRA.ViewModel.SettingsVM.VM.HideSystemFolder == true && SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FilteredFolders.Contains(sp.Path.ToUpper()))
                        {
                            continue;
                        }

                        if (SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(sp.Path.ToUpper()))
                        {
                            continue;
                        }
                        sp.State = ViewModel.UserTaskState.Running;
                        // Every name task writes into the one shared DictionaryByName, which
                        // CheckScanStatus later reads for new keys and for fill tasks.
                        AddTask(new FuzzyScanDiskTask(sp.Path, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByName));
                        haveTasks = true;
                    }
                }

                // A start status makes UpdateStatus start the timer; the finished status skips
                // polling entirely and raises DupScanFinishEvent at once.
                if (haveTasks)
                {
                    _scanStatus = ScanStatus.FuzzyStartScan;
                    UpdateStatus();
                }
                else
                {
                    _scanStatus = ScanStatus.FuzzyFinishScan;
                    UpdateStatus();
                }
            }
            catch (Exception ex)
            {
                // Shows the exception's Source, the name of the component that threw, rather than
                // its Message.
                System.Windows.MessageBox.Show(ex.Source, "Error!");
            }
        }

        /// <summary>
        /// Starts an exact-duplicate scan. Folders are filtered as in ScanSimilarFiles, plus one
        /// extra test on the folder's own name. Each kept folder gets a ScanDiskTask that fills
        /// DictionaryBySize and carries the target's IsCalculateScanSize flag.
        /// </summary>
        public void ScanDuplicateFiles()
        {
            try
            {
                SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearResult4DupScan();

                CurrentScanType = ScanType.ScanDuplicate;
                InitThreadStatus(ScanType.ScanDuplicate);

                this.StartThreads();

                bool haveTasks = false;

                foreach (ScanProgressItem sp in SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ScanProgressList)
                {
                    if (Directory.Exists(sp.Path))
                    {
                        DirectoryInfo baseDirectory = new DirectoryInfo(sp.Path);
                        if (SOLLATRAUtilities.IsReparsePoint(baseDirectory.Attributes))
                        {
                            continue;
                        }
                        if (SOLLATRA.ViewModel.SettingsVM.VM.HideSystemFolder == true && SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FilteredFolders.Contains(sp.Path.ToUpper()))
                        {
                            continue;
                        }

                        if (SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(sp.Path.ToUpper()))
                        {
                            continue;
                        }
                        else
                        {
                            // Besides the full path, the last path segment is tested on its own,
                            // e.g. D:\Data\Windows yields WINDOWS, so a special folder name is
                            // skipped at any depth.
                            string fname = Path.GetFileName(sp.Path.ToUpper());
                            if (SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FilteredSpecialFolders.Contains(fname))
                            {
                                continue;
                            }
                        }
                        sp.State = ViewModel.UserTaskState.Running;
                        // Every disk task writes into the shared DictionaryBySize, which
                        // CheckScanStatus polls for size-duplicate stacks.
                        AddTask(new ScanDiskTask(sp.Path, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryBySize, sp.Target.IsCalculateScanSize));
                        haveTasks = true;
                    }
                }

                if (haveTasks)
                {
                    _scanStatus = ScanStatus.DupStartScan;
                    UpdateStatus();
                }
                else
                {
                    // When no folder was queued the status is set to FuzzyFinishScan, and its
                    // UpdateStatus case raises DupScanFinishEvent without the timer ever starting.
                    _scanStatus = ScanStatus.FuzzyFinishScan;
                    UpdateStatus();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Source, "Error!");
            }
        }

        /// <summary>
        /// Zeroes the target's total size and its six category sizes so a new scan of that target
        /// starts its figures from zero.
        /// </summary>
        private void InitTargetSize(ScanTarget target)
        {
            target.ScanSize = 0;
            target.MusicSize = 0;
            target.VideoSize = 0;
            target.ImageSize = 0;
            target.AppSize = 0;
            target.DocSize = 0;
            target.OtherSize = 0;
        }

        /// <summary>
        /// Starts a largest-files scan over the selected targets. There is no special-folder test
        /// here. Each kept target is marked running, has its sizes zeroed, and gets one
        /// TopSizeScanTask that writes into the overall size-sorted set and the six category sets.
        /// </summary>
        public void ScanTopSizeFiles()
        {
            try
            {
                InitThreadStatus(ScanType.ScanTopSize);
                CurrentScanType = ScanType.ScanTopSize;
                StartThreads();

                bool haveTasks = false;

                foreach (var target in LargeFilesFinderController.LargeFilesFinderVM.ScanTargetList.GetSelectedScanTarget())
                {
                    if (Directory.Exists(target.FullPath))
                    {
                        DirectoryInfo baseDirectory = new DirectoryInfo(target.FullPath);
                        if (SOLLATRAUtilities.IsReparsePoint(baseDirectory.Attributes))
                        {
                            continue;
                        }
                        if (SOLLATRA.ViewModel.SettingsVM.VM.HideSystemFolder == true && LargeFilesFinderController.LargeFilesFinderVM.FilteredFolders.Contains(target.FullPath.ToUpper()))
                        {
                            continue;
                        }
                        target.State = ViewModel.UserTaskState.Running;
                        InitTargetSize(target as ScanTarget);
                        // The target object itself goes into the task, which is how
                        // IsTargetTaskCompleted finds queued work for a target.
                        AddTask(new TopSizeScanTask(target.FullPath, LargeFilesFinderController.LargeFilesFinderVM.SizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.MusicSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.VideoSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.ImageSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.AppSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.DocumentSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.OtherSizeSortedFileSet, target));
                        haveTasks = true;
                    }
                }
                if (haveTasks)
                {
                    _scanStatus = ScanStatus.TopSizeStartScan;
                    UpdateStatus();
                }
                else
                {
                    _scanStatus = ScanStatus.TopSizeFinishScan;
                    UpdateStatus();
                }
             }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Source, "Error!");
            }
        }

        /// <summary>
        /// Variant that walks ScanProgressList. Only existence is checked, and this method sets no
        /// target state and zeroes no sizes; each task carries the item's Target. If no folder
        /// exists nothing changes: the status stays as it was, the timer is not started and
        /// IsScanOver is not touched.
        /// </summary>
        public void ScanTopSizeFilesInDefaultFolder()
        {
            try
            {
                InitThreadStatus(ScanType.ScanTopSize);
                CurrentScanType = ScanType.ScanTopSize;
                StartThreads();

                bool haveTasks = false;

                foreach (var target in LargeFilesFinderController.LargeFilesFinderVM.ScanProgressList)
                {
                    if (Directory.Exists(target.Path))
                    {
                        AddTask(new TopSizeScanTask(target.Path, LargeFilesFinderController.LargeFilesFinderVM.SizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.MusicSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.VideoSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.ImageSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.AppSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.DocumentSizeSortedFileSet, SOLLATRA.ViewModel.LargeFilesFinderViewModel.LargeFilesVM.OtherSizeSortedFileSet, target.Target));
                        haveTasks = true;
                    }
                }
                if (haveTasks)
                {
                    _scanStatus = ScanStatus.TopSizeStartScan;
                    UpdateStatus();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Source, "Error!");
            }
        }

        /// <summary>
        /// Stops the status timer and suspends the workers. The 300 ms sleep runs on the calling
        /// thread and gives workers time to reach a pause before shared dictionaries are cleared
        /// under them. Queued tasks are dropped.
        /// </summary>
        public void StopScan()
        {
            _timer.Stop();
            SuspendThreads();
            System.Threading.Thread.Sleep(300);

            // Only the duplicate and largest-files queues are replaced here; the fuzzy queues keep
            // their items until the next similar-name scan recreates them. The _max counters are
            // reset only by StartThreads and InitThreadStatus.
            _scanTaskQueue = new ConcurrentQueue<ScanDiskTask>();
            _calHaskTaskQueue = new ConcurrentQueue<CalculateHashTask>();
            _makeDupCollectionTaskQueue = new ConcurrentQueue<MakeDupCollectionTask>();
            _topSizeScanTaskQueue = new ConcurrentQueue<TopSizeScanTask>();

            SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearDictionaryBySize();
            SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearBuffer();

            // The largest-files view is refreshed only when it holds results.
            if (LargeFilesFinderController.LargeFilesFinderVM.SizeSortedFileSet.Count > 0)
            {
                LargeFilesFinderController.LargeFilesFinderVM.SizeSortedFileSet.NotifyChanges();
            }

            GC.Collect();
        }
        #endregion Scan Interface

        #region Tools
        /// <summary>
        /// Returns false while a task for targetTask is still waiting in the largest-files queue,
        /// and true otherwise. The ConcurrentQueue enumerator walks a snapshot, so concurrent
        /// dequeues do not disturb the loop. A task already taken by a worker no longer counts,
        /// even if it is still being processed.
        /// </summary>
        public bool IsTargetTaskCompleted(ScanTarget targetTask)
        {
            bool isCompleted = true;
            var iter = _topSizeScanTaskQueue.GetEnumerator();

            while (iter.MoveNext())
            {
                if (iter.Current.scanTarget as ScanTarget == targetTask)
                {
                    isCompleted = false;
                    break;
                }
            }

            return isCompleted;
        }

        #endregion Tools

        #region Scan Status
        /// <summary>
        /// Timer tick handler and stage sequence for all three scan types. The timer is stopped on
        /// entry and restarted at the end unless a finished status was reached, so the next tick
        /// comes 100 ms after this one returns. Stage work runs only when _timerCount % 4 == 2
        /// (ticks 2, 6, 10, ...), roughly every 400 ms.
        /// </summary>
        private void CheckScanStatus(object sender, EventArgs e)
        {
            _timer.Stop();
            _timerCount++;
            
            if (this.CurrentScanType == ScanType.ScanDuplicate)
            {
                if (_timerCount % 4 == 2)
                {
                    // While the status is at or before the disk stage, each stack from
                    // DictionaryBySize.GetDupStacks becomes a hashing task. Feeding runs before
                    // the transition checks below, so a stage cannot close on the same tick that
                    // just queued more work for it.
                    if (_scanStatus <= ScanStatus.DupFinishScanFiles)
                    {
                        var jobs = SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryBySize.GetDupStacks();
                        foreach (var dup in jobs)
                        {
                            AddTask(new CalculateHashTask(dup, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByHash));
                        }
                    }

                    // Hash-duplicate stacks keep becoming collection tasks through the hashing
                    // stage, one stage longer than size stacks are fed.
                    if (_scanStatus <= ScanStatus.DupFinishCheckFileHash)
                    {
                        var jobs = SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByHash.GetDupStacks();
                        foreach (var dup in jobs)
                        {
                            AddTask(new MakeDupCollectionTask(dup, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DFCollection));
                        }
                    }

                    // DupStartScan ends when no disk worker is running and the disk queue is
                    // empty; Switch2CalHash then moves the freed workers onto hashing.
                    // DupFinishScanFiles has no UpdateStatus case.
                    if (_scanStatus == ScanStatus.DupStartScan)
                    {
                        if (!IsScanDiskThreadRunning && _scanTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.DupFinishScanFiles;
                            UpdateStatus();
                            Switch2CalHash();
                        }
                    }
                    else if (_scanStatus == ScanStatus.DupFinishScanFiles)
                    {
                        // When hashing drains, UpdateStatus drops DictionaryBySize, which
                        // CheckScanStatus stops reading once the status passes DupFinishScanFiles.
                        // After that, all workers move to collection making.
                        if (!IsCalHashThreadRunning && _calHaskTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.DupFinishCheckFileHash;
                            UpdateStatus();
                            Switch2MakeDupCollection();
                        }
                    }
                    else if (_scanStatus == ScanStatus.DupFinishCheckFileHash)
                    {
                        // Last duplicate stage; DupFinishScan is a finished status, so the timer
                        // is not restarted at the end of this tick.
                        if (!IsMakeDupColectionThreadRunning && _makeDupCollectionTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.DupFinishScan;
                            UpdateStatus();
                        }
                    }
                }
            }
            else if (this.CurrentScanType == ScanType.ScanTopSize)
            {
                // A largest-files scan has a single stage. All workers share the top-size role, so
                // IsThreadsRunning serves as the role check.
                if (_timerCount % 4 == 2)
                {
                    if (_scanStatus == ScanStatus.TopSizeStartScan)
                    {
                        if (!IsThreadsRunning && _topSizeScanTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.TopSizeFinishScan;
                            UpdateStatus();
                        }
                    }
                }

            }
            else if (this.CurrentScanType == ScanType.ScanSimiliar)
            {
                if (_timerCount % 4 == 2)
                {
                    // Until filling ends, the keys DictionaryByName.GetNewKeys returns are batched
                    // into one dictionary-init task per tick; a null result queues nothing.
                    if (_scanStatus < ScanStatus.FuzzyFinishFillFuzzyDict)
                    {
                        var newKeys = SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByName.GetNewKeys();
                        if (newKeys != null)
                        {
                            AddTask(new FuzzyInitDictTask(newKeys, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FuzzyDictionary));
                        }
                    }

                    
                    // The disk stage ends when no name-gathering worker runs and its queue is
                    // empty, while the two init workers keep processing keys. FuzzyFinishDiskScan
                    // has no UpdateStatus case.
                    if (_scanStatus == ScanStatus.FuzzyStartScan)
                    {
                        if (!IsFuzzyScanDiskThreadRunning && _fuzzyScanDiskTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.FuzzyFinishDiskScan;
                            UpdateStatus();
                        }
                    }
                    else if (_scanStatus == ScanStatus.FuzzyFinishDiskScan)
                    {
                        // Once init work has drained too, roles switch to filling and one
                        // FuzzyFillDictTask is queued per value in DictionaryByName. The switch
                        // resumes the fill workers first, and AddTask resumes them again on the
                        // first task.
                        if (!IsInitFuzzyDictThreadRunning && _fuzzyInitDictTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.FuzzyFinishInitFuzzyDict;
                            UpdateStatus();
                            Switch2FillFuzzyDictionary();

                            foreach (var sgo in SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByName.Values)
                            {
                                AddTask(new FuzzyFillDictTask(sgo, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FuzzyDictionary));
                            }
                        }
                    }
                    else if (_scanStatus == ScanStatus.FuzzyFinishInitFuzzyDict)
                    {
                        // After filling drains, UpdateStatus clears DictionaryByName and all
                        // workers move to group making. Then each stack from
                        // FuzzyDictionary.GetDupStacks becomes a FuzzyMakeGroupTask writing into
                        // DFCollection; a null result queues nothing.
                        if (!IsFillFuzzyDictThreadRunning && _fuzzyFillDictTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.FuzzyFinishFillFuzzyDict;
                            UpdateStatus();

                            Switch2MakeFuzzyGroup();
                            var jobs = SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FuzzyDictionary.GetDupStacks();
                            if (jobs != null)
                            {
                                foreach (SmallGroupObject job in jobs)
                                {
                                    AddTask(new FuzzyMakeGroupTask(job, SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DFCollection));
                                }
                            }
                        }
                    }
                    else if (_scanStatus == ScanStatus.FuzzyFinishFillFuzzyDict)
                    {
                        // Grouping is complete when no worker at all is running and the group
                        // queue is empty.
                        if (!IsThreadsRunning && _fuzzyMakeGroupTaskQueue.Count < 1)
                        {
                            _scanStatus = ScanStatus.FuzzyFinishScan;
                            UpdateStatus();
                        }
                    }
                }

                // On ticks 3, 10, 17 and so on, about every 700 ms, similar-name results are
                // pushed to the view while the scan is still running.
                if (_timerCount % 7 == 3)
                {
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DFCollection.NotifyChanges();
                }
            }

            // Polling stops only at the three finished statuses; UpdateStatus has already stopped
            // the timer for them, and this test keeps it from being restarted.
            if (_scanStatus != ScanStatus.DupFinishScan && _scanStatus != ScanStatus.TopSizeFinishScan && _scanStatus != ScanStatus.FuzzyFinishScan)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// Carries out the side effects of entering _scanStatus. Start statuses start the timer;
        /// finished statuses refresh the results, stop the timer and force a collection. Statuses
        /// with no case need nothing here.
        /// </summary>
        private void UpdateStatus()
        {
            switch (_scanStatus)
            { 
                case ScanStatus.DupStartScan:
                    _timer.Start();
                    break;
                // DictionaryBySize is released once hashing is over.
                case ScanStatus.DupFinishCheckFileHash:
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearDictionaryBySize();
                    break;
                // Handlers run on the thread that called UpdateStatus: the timer's dispatcher
                // thread when this status is reached from CheckScanStatus.
                case ScanStatus.DupFinishScan:
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DFCollection.NotifyChanges();
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DictionaryByHash.Clear();
                    _timer.Stop();
                    GC.Collect();
                    if (DupScanFinishEvent != null) 
                        DupScanFinishEvent(this);
                    break;
                // IsScanOver is cleared before polling starts and set again only after the finish
                // case has filled the results.
                case ScanStatus.TopSizeStartScan:
                    LargeFilesFinderController.LargeFilesFinderVM.IsScanOver = false;
                    _timer.Start();
                    break;
                case ScanStatus.TopSizeFinishScan:
                    LargeFilesFinderController.LargeFilesFinderVM.FillScanResults();
                    LargeFilesFinderController.LargeFilesFinderVM.SizeSortedFileSet.NotifyChanges();
                    _timer.Stop();
                    LargeFilesFinderController.LargeFilesFinderVM.IsScanOver = true;
                    GC.Collect();
                    break;
                case ScanStatus.FuzzyStartScan:
                    _timer.Start();
                    break;
                // DictionaryByName is no longer read once the fuzzy dictionary has been filled.
                case ScanStatus.FuzzyFinishFillFuzzyDict:
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.ClearDictionaryByName();
                    break;
                // Also reached directly from ScanSimilarFiles and ScanDuplicateFiles when no
                // folder was queued; the event fires the same way then.
                case ScanStatus.FuzzyFinishScan:
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.DFCollection.NotifyChanges();
                    SOLLATRA.ViewModel.DuplicatesFinderViewModel.DuplicatesVM.FuzzyDictionary.Clear();
                    _timer.Stop();
                    GC.Collect();
                    if (DupScanFinishEvent != null) DupScanFinishEvent(this);
                    break;
            }
        }
        #endregion Scan Status
    }
}

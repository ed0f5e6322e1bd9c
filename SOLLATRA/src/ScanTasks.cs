/*
 * Declares the kinds of scan threads and scans, the ordered scan status, and the task objects
 * handed to scan threads. BaseTask stores each task's source and target as object, and the
 * subclass constructors fix which concrete types go in. A thread must therefore cast SourceObject
 * and TargetObject back to the types its task class was built with. TopSizeScanTask adds one
 * sorted set per file category beside the overall set.
 */
using System.Collections.Generic;
using SOLLATRA.Data;

namespace SOLLATRA
{
    enum ScanThreadType
    {
        ScanDiskThread,
        CalculateHashThread,
        MakeDupCollectionThread,
        ScanTopSizeThread,
        MakeNameDictionaryThread,
        InitFuzzyDictionaryThread,
        FillFuzzyDictionaryThread,
        MakeFuzzyGroupCollectionThread
    }

    /// <summary>
    /// Values are 0, 1 and 2. A member added before ScanDuplicate would also take the value 1.
    /// </summary>
    enum ScanType { ScanTopSize, ScanDuplicate = 1, ScanSimiliar }

    /// <summary>
    /// The order is the order of a scan: ScanManager compares values with &lt; and &lt;=.
    /// </summary>
    enum ScanStatus
    {
        /// <summary>
        /// Example of the ordering: DupFinishScan is 4 and TopSizeStartScan is 5, so a new status
        /// must go at its place in the sequence to keep the comparisons right.
        /// </summary>
        Idle,
        DupStartScan,
        DupFinishScanFiles,
        DupFinishCheckFileHash,
        DupFinishScan,
        TopSizeStartScan,
        TopSizeFinishScan,
        FuzzyStartScan,
        FuzzyFinishDiskScan,
        FuzzyFinishInitFuzzyDict,
        FuzzyFinishFillFuzzyDict,
        FuzzyFinishScan
    }

    /// <summary>
    /// One unit of work for a DFScanThread: what to read (SourceObject) and where the result goes
    /// (TargetObject).
    /// </summary>
    abstract class BaseTask
    {
        public object SourceObject;
        public object TargetObject;

        protected BaseTask(object source, object target)
        {
            SourceObject = source;
            TargetObject = target;
        }
    }

    class ScanDiskTask : BaseTask
    {
        public bool IsCalculateScanSize;

        /// <summary>
        /// SourceObject is the path string, and TargetObject is the SizeDictionary.
        /// </summary>
        public ScanDiskTask(string path, SizeDictionary sizeDict, bool isCalculateScanSize) : base(path, sizeDict)
        {
            IsCalculateScanSize = isCalculateScanSize;
        }
    }

    class CalculateHashTask : BaseTask
    {
        /// <summary>
        /// The source is the SmallGroupObject, and the target is the HashDictionary.
        /// </summary>
        public CalculateHashTask(SmallGroupObject group, HashDictionary hashDict) : base(group, hashDict) { }
    }

    class MakeDupCollectionTask : BaseTask
    {
        public MakeDupCollectionTask(SmallGroupObject group, DupObjectCollection collection) : base(group, collection) { }
    }

    class FuzzyScanDiskTask : BaseTask
    {
        public FuzzyScanDiskTask(string path, NameDictionary nameDict) : base(path, nameDict) { }
    }

    class FuzzyInitDictTask : BaseTask
    {
        /// <summary>
        /// The only task whose source is a key collection rather than a path or a group.
        /// </summary>
        public FuzzyInitDictTask(ICollection<string> keys, FuzzyDictionary fuzzyDict) : base(keys, fuzzyDict) { }
    }

    class FuzzyFillDictTask : BaseTask
    {
        public FuzzyFillDictTask(SmallGroupObject group, FuzzyDictionary fuzzyDict) : base(group, fuzzyDict) { }
    }

    class FuzzyMakeGroupTask : BaseTask
    {
        public FuzzyMakeGroupTask(SmallGroupObject group, DupObjectCollection collection) : base(group, collection) { }
    }

    class TopSizeScanTask : BaseTask
    {
        public object TargetMusic;
        public object TargetVideo;
        public object TargetImage;
        public object TargetApp;
        public object TargetDocument;
        public object TargetOther;
        public IScanTarget scanTarget;

        public TopSizeScanTask(string path, SizeSortedSet all, SizeSortedSet music, SizeSortedSet video, SizeSortedSet image,
            SizeSortedSet app, SizeSortedSet document, SizeSortedSet other, IScanTarget target) : base(path, all)
        {
            TargetMusic = music;
            TargetVideo = video;
            TargetImage = image;
            TargetApp = app;
            TargetDocument = document;
            TargetOther = other;
            scanTarget = target;
        }
    }
}

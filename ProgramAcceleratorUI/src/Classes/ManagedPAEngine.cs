/*
 * Wraps a COM acceleration manager and acts as its event sink. It seeds one header row per
 * category, collects the items the engine reports, sorts them once initialization ends and then
 * starts the analysis. Analysis callbacks set each item's percentage, state and overall progress,
 * and once every item is analysed the per-category ratios are filled in. Selected items are fixed
 * one at a time: each later fix starts only when the engine reports that the previous one
 * completed. PAItems, dictPAItems and the counters are shared between COM callbacks and dispatcher
 * lambdas, and listeners follow changes through PAItems_PropertyChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using BELVIVEL.Common;
using ProgramAcceleratorUI.Properties;
using PAManagerEngine;

namespace ProgramAcceleratorUI.Classes
{
    public class ManagedPAEngine : IAQPgmAccDataExchange
    {

        /// <summary>
        /// Carries an overall percentage and the row it concerns; the final scan-complete
        /// notification passes a null row with Done set.
        /// </summary>
        public class ProgressChangedArgs : EventArgs
        {
            public int Progress { get; set; }
            public PAItem PAItem { get; set; }
            public bool Done { get; set; }

            /// <summary>
            /// Done defaults to false, which is how every per-item progress report is sent.
            /// </summary>
            public ProgressChangedArgs(int progress, PAItem item) : this(progress, item, false) { }
            public ProgressChangedArgs(int progress, PAItem item, bool done)
            {
                Progress = progress;
                PAItem = item;
                Done = done;
            }
        }

        /// <summary>
        /// Orders each category header directly before its own items, orders categories by the
        /// Categories enum, and orders items within a category by ItemHandle. For example, Data
        /// header against a Data item gives -1, and an Application item against the Data header
        /// gives Application.CompareTo(Data).
        /// </summary>
        internal class PAItemsCompareClass : IComparer<PAItem>
        {
            public int Compare(PAItem x, PAItem y)
            {
                if (x.IsCategory && y.IsCategory)
                {
                    return x.Category.CompareTo(y.Category);
                }
                else if (!x.IsCategory && !y.IsCategory && x.Category != y.Category)
                {
                    return x.Category.CompareTo(y.Category);
                }
                else if (x.IsCategory && !y.IsCategory)
                {
                    if (x.Category == y.Category)
                        return -1;
                    else
                        return x.Category.CompareTo(y.Category);
                }
                else if (y.IsCategory && !x.IsCategory)
                {
                    if (y.Category == x.Category)
                        return 1;
                    else
                        return x.Category.CompareTo(y.Category);
                }
                // Only reached when both rows are items of the same category, because every other
                // pairing returned above.
                return x.ItemHandle.CompareTo(y.ItemHandle);
            }
        }
        #region Events

        /// <summary>
        /// Raised for analysis progress, directly from UpdatePAItemAnalyzeProgress and from
        /// dispatcher lambdas elsewhere, so handlers can run on either path.
        /// </summary>
        public delegate void ScanProgressChangedHandler(object sender, ProgressChangedArgs e);
        public event ScanProgressChangedHandler ScanProgressChangedEvent;

        public delegate void FixAllCompletedHandler();
        public event FixAllCompletedHandler FixAllCompleted;

        /// <summary>
        /// bRebindData is true only after InitComplete swaps in a new collection, telling listeners
        /// to rebind to PAItems_DataGrid. False means rows or totals changed in place. Every raise
        /// in this file passes "Engine".
        /// </summary>
        public delegate void PAItems_PropertyChangedHandler(bool bRebindData, string sNotifyPropertyChanged_String);
        public event PAItems_PropertyChangedHandler PAItems_PropertyChangedEvent;

        #endregion

        #region Local Variables

        private IAQPgmAcceleratorMgr m_oPgmAcceleratorMgr;

        /// <summary>
        /// The first PAEngineProgressComplete is taken as the end of the scan, and every later one
        /// as the end of a single fix.
        /// </summary>
        private bool waitingForScanCompleted = true;
        private Dictionary<uint, PAItem> dictPAItems = new Dictionary<uint, PAItem>();
        /// <summary>
        /// Drained one item per completed fix; FixOneItem dequeues and PAEngineProgressComplete
        /// decides whether another is started.
        /// </summary>
        private Queue<PAItem> itemsToFix = new Queue<PAItem>();

        /// <summary>
        /// Stays NaN until the first fix progress or completion sets it.
        /// </summary>
        private double ifixingProgressStatusPercent = double.NaN;

        /// <summary>
        /// Holds the header rows and the item rows together; InitComplete replaces this instance
        /// with a sorted copy.
        /// </summary>
        private ObservableCollection<PAItem> PAItems = new ObservableCollection<PAItem>();

        /// <summary>
        /// Private so the engine is only built through Instance. Construction creates the COM
        /// object, subscribes this sink and starts initialization.
        /// </summary>
        private ManagedPAEngine()
        {
            // Instantiate the Program Accelerator COM object
            m_oPgmAcceleratorMgr = (ProgramAccelerator)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D09423A8-0D95-42A0-A910-BC48441DD3E3")));
            if (m_oPgmAcceleratorMgr != null)
            {
                // Register for the events
                Advise(m_oPgmAcceleratorMgr, this, typeof
                    (IAQPgmAccDataExchange).GUID, out m_Cookie_int);
                // Counters and lists are cleared before seeding, so the three headers are the
                // first rows and engine items are appended after them.
                lock (PAItems)
                {

                    numAppsAcceleratableItems = 0;
                    numDataAcceleratableItems = 0;
                    numWindowsAcceleratableItems = 0;
                    PAItems.Clear();
                    dictPAItems.Clear();

                    // Header rows keep the default handle and never enter dictPAItems, so handle
                    // lookups only find engine items.
                    PAItem item_Categories_App = new PAItem();
                    item_Categories_App.Category = Categories.Application;
                    item_Categories_App.IsCategory = true;
                    item_Categories_App.ItemName = Resources.IDS_CATEGORY_APPS;
                    item_Categories_App.IsSubItem = false;
                    item_Categories_App.SeperatorVisible = true;
                    PAItems.Add(item_Categories_App);

                    PAItem item_Categories_Data = new PAItem();
                    item_Categories_Data.Category = Categories.Data;
                    item_Categories_Data.IsCategory = true;
                    item_Categories_Data.ItemName = Resources.IDS_CATEGORY_DATA;
                    item_Categories_Data.IsSubItem = false;
                    item_Categories_Data.SeperatorVisible = true;
                    PAItems.Add(item_Categories_Data);

                    PAItem item_Categories_Sys = new PAItem();
                    item_Categories_Sys.Category = Categories.Windows;
                    item_Categories_Sys.IsCategory = true;
                    item_Categories_Sys.ItemName = Resources.IDS_CATEGORY_WINDOWS;
                    item_Categories_Sys.IsSubItem = false;
                    item_Categories_Sys.SeperatorVisible = true;
                    PAItems.Add(item_Categories_Sys);
                }
                // Called after Advise so that the InitComplete and NewPAAcceleratableItem
                // callbacks it triggers reach this sink.
                m_oPgmAcceleratorMgr.InitializeAccelerationInformation(0x04000000u, 0);
            }
        }

        /// <summary>
        /// Unsubscribes the sink if the engine is collected without DoExitAction having run.
        /// </summary>
        ~ManagedPAEngine()
        {

            DeInitializeProgramAcceleratorEngine();

        }

        #endregion

        #region IAQPgmAccDataExchange

        /// <summary>
        /// On the dispatcher, this sorts the rows, notifies listeners to rebind, fixes the analysis
        /// total and only then asks the engine to gather, which starts the analysis callbacks. The
        /// total has to be set before gathering because both analysis methods divide by it. The
        /// bRanToCompletion argument is not consulted.
        /// </summary>
        public void InitComplete(int bRanToCompletion)
        {
            // The catch only covers scheduling the work; exceptions thrown inside the lambda are
            // not caught here.
            try
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    List<PAItem> list = null;
                    lock (PAItems)
                    {
                        list = new List<PAItem>(PAItems);
                        list.Sort(new PAItemsCompareClass());
                        // Bindings to the previous collection stop receiving updates, which is why
                        // the next line passes true.
                        PAItems = new ObservableCollection<PAItem>(list);
                        PAItems_PropertyChangedEvent?.Invoke(true,"Engine");
                    }
                    lock (PAItems)
                    {
                        // Counts only inserted items, with headers excluded. For example, 4 apps,
                        // 2 data and 3 windows items give a total of 9.
                        analyzeTotalCount = (numAppsAcceleratableItems + numDataAcceleratableItems + numWindowsAcceleratableItems);

                    }
                    m_oPgmAcceleratorMgr.GatherAccelerationInformation();
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the engine category onto the row, bumps that category's counter, appends the row
        /// and indexes it by handle. A category outside the three cases drops the row entirely. A
        /// repeated handle overwrites the dictionary entry but still adds a second row and a second
        /// count.
        /// </summary>
        private void InsertAcceleratableItem(CategoryType category, PAItem item)
        {
            lock (PAItems)
            {
                switch (category)
                {
                    case CategoryType.Data_CategoryType:
                        item.Category = Categories.Data;
                        numDataAcceleratableItems++;
                        PAItems.Add(item);
                        dictPAItems[item.ItemHandle] = item;
                        break;
                    case CategoryType.Application_CategoryType:
                        item.Category = Categories.Application;
                        numAppsAcceleratableItems++;
                        PAItems.Add(item);
                        dictPAItems[item.ItemHandle] = item;
                        break;
                    case CategoryType.Windows_CategoryType:
                        item.Category = Categories.Windows;
                        numWindowsAcceleratableItems++;
                        PAItems.Add(item);
                        dictPAItems[item.ItemHandle] = item;
                        break;
                }
            }
        }

        /// <summary>
        /// Engine callback for each discovered item. Every getter is read before the COM object is
        /// released, the icon is extracted on the calling thread, and the row is inserted through
        /// the dispatcher. Any exception drops that item silently.
        /// </summary>
        public void NewPAAcceleratableItem([In,MarshalAs(UnmanagedType.Interface)] ICAcceleratableItem cAcceleratableItem)
        {
            try
            {
                string displayname;
                cAcceleratableItem.GetItemName(out displayname);
                string path;
                cAcceleratableItem.GetItemPath(out path);
                CategoryType ItemCategory_CategoryType = CategoryType.NULL_CategoryType;
                cAcceleratableItem.GetItemCategory(out ItemCategory_CategoryType);
                UInt32 dwItemHandle = 0;
                cAcceleratableItem.GetItemHandle(out dwItemHandle);
                string sItemIconPath_string;
                cAcceleratableItem.GetIconEXEPath(out sItemIconPath_string);

                // Released right after the last getter; the COM object is not touched afterwards.
                Marshal.ReleaseComObject(cAcceleratableItem);

                Icon icon = null;
                // A null or empty icon path, or a failed extraction, leaves the row without an
                // icon.
                if (!String.IsNullOrEmpty(sItemIconPath_string))
                {
                    try
                    {
                        icon = Icon.ExtractAssociatedIcon(sItemIconPath_string);
                    }
                    catch (Exception)
                    {

                    }
                }


                // The row gets its category only later, inside InsertAcceleratableItem on the
                // dispatcher.
                PAItem item = CreatePAItem(displayname, ItemCategory_CategoryType, icon, dwItemHandle);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    InsertAcceleratableItem(ItemCategory_CategoryType, item);
                    // Passes false because the row was appended to the existing collection.
                    if (PAItems_PropertyChangedEvent != null)
                        PAItems_PropertyChangedEvent(false, "Engine");
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An argument of 1 counts as ran to completion. The first call ends the scan: it reports
        /// 100% only if complete, but switches to fix mode either way. Later complete calls start
        /// the next queued fix, or raise FixAllCompleted when the queue is empty. Later incomplete
        /// calls do nothing and leave the queue unchanged.
        /// </summary>
        public void PAEngineProgressComplete(int bRanToCompletion)
        {
            bool done = (bRanToCompletion == 1);

            if (waitingForScanCompleted)
            {
                if (done && ScanProgressChangedEvent != null)
                {
                    ScanProgressChangedEvent(this, new ProgressChangedArgs(100, null, true));
                }
                waitingForScanCompleted = false;
                return;
            }

            if (done)
            {
                if (itemsToFix.Count > 0)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        FixOneItem();
                    }));
                }
                else
                {
                    MxLogger.LogFinish();
                    if (FixAllCompleted != null) FixAllCompleted();
                }
            }
        }

        /// <summary>
        /// Analysis result for one item. The completion counter and the percentage are updated on
        /// the calling thread. The row's need, state, header refresh and progress are handled on
        /// the dispatcher. A handle missing from dictPAItems makes the indexer throw.
        /// </summary>
        public void UpdatePAItemAnalyzeComplete(ICAcceleratableItem cAcceleratableItem)
        {
            analyzeCountCompleted++;
            UInt32 dwItemHandle = 0;
            cAcceleratableItem.GetItemHandle(out dwItemHandle);
            float defragPercent = 0;
            cAcceleratableItem.GetPercentAccelerated(out defragPercent);

            Marshal.ReleaseComObject(cAcceleratableItem);

            PAItem paitem = dictPAItems[dwItemHandle];
            paitem.OptimizationPercent = defragPercent;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                var val = defragPercent;
                // Anything under 100 percent, for example 99.5, marks the row as needing
                // optimization.
                if (val < 100)
                {
                    paitem.OptimizeNeeded = true;
                }
                else
                {
                    paitem.OptimizeNeeded = false;
                }
                // Only the first completion for a row refreshes the headers.
                if (paitem.State != PAState.Done)
                {
                    paitem.State = PAState.Done;
                    UpdateAllCategories();
                }
                // For example, 3 of 9 analysed gives (300.0 / 9) = 33.3, truncated to 33.
                var progress = (int)((analyzeCountCompleted * 100.0) / analyzeTotalCount);
                if (ScanProgressChangedEvent != null)
                {
                    ScanProgressChangedEvent(this, new ProgressChangedArgs(progress, paitem));
                }
                // Ratios are filled in only when the count lands exactly on the total.
                if (analyzeCountCompleted == analyzeTotalCount)
                {
                    CalculateOptimizePercentages();
                }
            }));

        }
        private int analyzeCountCompleted = 0;
        private int analyzeTotalCount = 0;

        /// <summary>
        /// Blends the current item's percentage into the overall figure as (completed*100 +
        /// itemPercent)/total. For example, 3 done, the item at 50 and a total of 9 give 350/9 =
        /// 38. Runs on the calling thread, not the dispatcher.
        /// </summary>
        public void UpdatePAItemAnalyzeProgress(UInt32 dwItemHandle, Int64 i64PercentComplete)
        {
            var progress = (int)((analyzeCountCompleted * 100.0 + i64PercentComplete) / analyzeTotalCount);
            var paitem = dictPAItems[dwItemHandle];
            // Every dictionary entry is a sub-item; the state check keeps repeated reports for one
            // item from refreshing headers again.
            if (paitem.State != PAState.Scanning && paitem.IsSubItem)
            {
                paitem.State = PAState.Scanning;
                UpdateAllCategories();
            }

            if (ScanProgressChangedEvent != null)
            {
                ScanProgressChangedEvent(this, new ProgressChangedArgs(progress, paitem));
            }

        }

        #endregion


        #region Fix!
        #region Properties

        /// <summary>
        /// Cookie returned by Advise and needed by Unadvise; it stays 0 if subscribing failed.
        /// </summary>
        private int m_Cookie_int;

        /// <summary>
        /// Per-category counts of inserted items, used for the analysis total and as ratio
        /// denominators.
        /// </summary>
        private int numDataAcceleratableItems;
        private int numAppsAcceleratableItems;
        private int numWindowsAcceleratableItems;
        public static ManagedPAEngine instance;
        /// <summary>
        /// The first access constructs the engine, which creates the COM object and starts
        /// initialization. After Reset, the next access builds a fresh engine.
        /// </summary>
        public static ManagedPAEngine Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ManagedPAEngine();
                }

                return instance;
            }
        }

        /// <summary>
        /// Holds a fraction between 0 and 1 set by CalculateOptimizePercentages, not a value out of
        /// 100.
        /// </summary>
        private double dWindowsAccelerationPercent;
        public double WindowsPercent
        {
            get { return this.dWindowsAccelerationPercent; }
            set
            {
                this.dWindowsAccelerationPercent = value;
                if (PAItems_PropertyChangedEvent != null)
                    PAItems_PropertyChangedEvent(false, "Engine");
            }
        }

        private double dDataAccelerationPercent;
        public double DataPercent
        {
            get { return this.dDataAccelerationPercent; }
            set
            {
                this.dDataAccelerationPercent = value;
                if (PAItems_PropertyChangedEvent != null)
                    PAItems_PropertyChangedEvent(false, "Engine");
            }
        }

        private double dApplicationAccelerationPercent;
        public double AppsPercent
        {
            get { return this.dApplicationAccelerationPercent; }
            set
            {
                this.dApplicationAccelerationPercent = value;
                if (PAItems_PropertyChangedEvent != null)
                    PAItems_PropertyChangedEvent(false, "Engine");
            }
        }

        private bool bFixNowButtonEnabled;
        public bool FixNowButtonEnabled
        {
            get { return bFixNowButtonEnabled; }
            set
            {
                bFixNowButtonEnabled = value;
                if (PAItems_PropertyChangedEvent != null)
                    PAItems_PropertyChangedEvent(false, "Engine");
            }
        }

        /// <summary>
        /// Incremented once per fix-complete callback and used as the numerator of fixing progress.
        /// </summary>
        private int fixCountCompleted=0;
        public int FixCountCompleted { get { return fixCountCompleted; } set { fixCountCompleted = value; } }

        /// <summary>
        /// Whole-number percentage of the fix batch. Its setter notifies listeners with rebind
        /// false.
        /// </summary>
        public double iFixingProgressStatusPercent
        {
            get { return this.ifixingProgressStatusPercent; }
            set { this.ifixingProgressStatusPercent = value; PAItems_PropertyChangedEvent(false, "Engine"); }
        }
        #endregion
        /// <summary>
        /// Returns whichever collection is current; after InitComplete this is the sorted
        /// replacement.
        /// </summary>
        public ObservableCollection<PAItem> PAItems_DataGrid
        {
            get
            {
                return this.PAItems;
            }
            set
            {
                this.PAItems = value;
            }
        }




        /// <summary>
        /// Size of the queue when the last batch started, used as the fixing-progress denominator.
        /// </summary>
        private int SelectedCountForFix { get; set; }

        #region Fixing

        /// <summary>
        /// Header rows are checked too. An empty list counts as fully optimized.
        /// </summary>
        public bool IsFullyOptimized()
        {

            foreach (PAItem item in this.PAItems)
            {
                if (item.OptimizeNeeded == true)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Queues the selected item rows in list order and starts the first one;
        /// PAEngineProgressComplete starts each of the rest. With nothing selected, no fix starts
        /// and FixAllCompleted is not raised.
        /// </summary>
        public void StartFixingAllSelectedItems()
        {
            MxLogger.LogStart();

            PAItem[] arr = PAItems.Where(i => !i.IsCategory && i.Selected).ToArray();
            foreach (PAItem item in arr)
            {
                itemsToFix.Enqueue(item);
            }

            // Read after enqueueing, so rows still queued from an earlier batch are counted as
            // well.
            SelectedCountForFix = itemsToFix.Count;

            if (itemsToFix.Count > 0)
            {
                FixOneItem();
            }


        }

        /// <summary>
        /// Dequeue throws on an empty queue; both callers check Count first.
        /// </summary>
        private void FixOneItem()
        {
            PAItem item = itemsToFix.Dequeue();
            m_oPgmAcceleratorMgr.AccelerateSpecifiedPathFromHandle(item.ItemHandle);
        }
        #endregion

        public void PauseEngine()
        {
            if (m_oPgmAcceleratorMgr != null)
            {
                m_oPgmAcceleratorMgr.PausePAEngine();
            }
        }

        public void ResumeEngine()
        {
            if (m_oPgmAcceleratorMgr != null)
            {
                m_oPgmAcceleratorMgr.ResumePAEngine();
            }
        }

        /// <summary>
        /// If fixes are queued, they are dropped so no further item starts. Otherwise every row,
        /// headers included, is marked Stop, which UpdateAllCategories treats as still waiting.
        /// </summary>
        public void StopEngine()
        {
            if (m_oPgmAcceleratorMgr != null)
            {
                m_oPgmAcceleratorMgr.StopPAEngine();
                if (itemsToFix.Count > 0)
                {
                    itemsToFix.Clear();
                }
                else
                {
                    foreach (PAItem i in PAItems)
                    {
                        i.State = PAState.Stop;
                    }
                }
            }
        }


        /// <summary>
        /// Fix result for one item. It counts the fix, reads the handle and percentage before
        /// release, then on the dispatcher clears the row's need and selection and refreshes
        /// headers, ratios and progress. For example, 2 of 4 fixed gives 50. A zero handle skips
        /// the row update but still recomputes the ratios.
        /// </summary>
        public void UpdatePAItemDefragComplete(ICAcceleratableItem cAcceleratableItem)
        {
            fixCountCompleted++;
            uint handle = 0;
            float percentComplete_float = 0;
            cAcceleratableItem.GetItemHandle(out handle);
            cAcceleratableItem.GetPercentAccelerated(out percentComplete_float);
            Marshal.ReleaseComObject(cAcceleratableItem);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (handle > 0)
                {
                    PAItem item = GetItemByHandle(handle);
                    if (item != null)
                    {
                        item.OptimizeNeeded = false;
                        item.Selected = false;
                        item.OptimizationPercent = percentComplete_float;
                    }
                    UpdateAllCategories();
                }
                CalculateOptimizePercentages();

                if (SelectedCountForFix > 0)
                {
                    iFixingProgressStatusPercent = (int)((fixCountCompleted * 100.0) / SelectedCountForFix);
                }
            }));
        }

        /// <summary>
        /// Last item and percentage seen by UpdatePAItemDefragProgress, used to filter repeated or
        /// backward reports.
        /// </summary>
        private uint lastItemHandle;
        private long lastPercent;

        /// <summary>
        /// A report for the same item that is not higher than the last is ignored; a new handle is
        /// always accepted. Overall progress is (completed*100 + p)/selected. For example, 1 done,
        /// p = 50 and 4 selected give 150/4 = 37.5, stored as 37.
        /// </summary>
        public void UpdatePAItemDefragProgress(UInt32 dwItemHandle, Int64 i64PercentComplete)
        {
            if (lastItemHandle == dwItemHandle && lastPercent >= i64PercentComplete)
            {
                // The first percent after a switch is a fixed percent, which would jump the progress too much
                return;
            }

            lastItemHandle = dwItemHandle;
            lastPercent = i64PercentComplete;

            if (SelectedCountForFix > 0)
            {
                iFixingProgressStatusPercent = (int)(((fixCountCompleted * 100.0) + i64PercentComplete) / SelectedCountForFix);
            }
        }

        #endregion
        #region Utility, Exit Helper
        /// <summary>
        /// Throws KeyNotFoundException for an unknown handle rather than returning null.
        /// </summary>
        private PAItem GetItemByHandle(uint handle)
        {
            return dictPAItems[handle];
        }

        #region Engine Exit Handling

        /// <summary>
        /// Clears the static reference only; the old engine's sink is unsubscribed by DoExitAction
        /// or its finalizer.
        /// </summary>
        public static void Reset()
        {
            if (instance != null)
                instance = null;
        }

        /// <summary>
        /// Unadvise failures are swallowed so shutdown and finalization continue.
        /// </summary>
        private void DeInitializeProgramAcceleratorEngine()
        {
            if (m_oPgmAcceleratorMgr != null)
            {
                try
                {
                    Unadvise(m_oPgmAcceleratorMgr, typeof(IAQPgmAccDataExchange).GUID, m_Cookie_int);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shutdown order: stop the engine, unsubscribe, drop the manager, run the Done command,
        /// then at ContextIdle let COM unload unused libraries. Call it at most once, because a
        /// second call dereferences the null manager.
        /// </summary>
        public void DoExitAction(object sender)
        {
            m_oPgmAcceleratorMgr.StopPAEngine();
            DeInitializeProgramAcceleratorEngine();
            m_oPgmAcceleratorMgr = null;
            BELVIVEL.Common.Commands.Done.Execute(sender, null);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                BELVIVEL.Common.WinAPI.CoFreeUnusedLibraries();
            }));
        }


        /// <summary>
        /// Looks up the connection point for the sink interface's GUID and subscribes oSink. Any
        /// failure, such as the engine not being a connection point container, is swallowed and
        /// leaves the cookie at 0.
        /// </summary>
        private void Advise(object oEngine, object oSink, Guid guid, out int Cookie_int)
        {


            Cookie_int = 0;

            try
            {
                var CPC = oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
                System.Runtime.InteropServices.ComTypes.IConnectionPoint CP;

                CPC.FindConnectionPoint(ref guid, out CP);

                CP.Advise(oSink, out Cookie_int);
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// Mirrors Advise, but lets errors reach the caller, where
        /// DeInitializeProgramAcceleratorEngine catches them.
        /// </summary>
        private void Unadvise(object oEngine, Guid guid, int Cookie_int)
        {
            var CPC = oEngine as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint CP;

            CPC.FindConnectionPoint(ref guid, out CP);

            CP.Unadvise(Cookie_int);
        }
        #endregion

        /// <summary>
        /// Sets each header from its members. Any scanning member makes the header Scanning, and
        /// any waiting or stopped member leaves it unchanged. Otherwise the header becomes Done,
        /// needing optimization if any member does. Here sys holds the Application items and appset
        /// holds the Windows items.
        /// </summary>
        private void UpdateAllCategories()
        {
            var cats = PAItems.Where(i => i.IsCategory).ToArray();
            var sys = PAItems.Where(i => !i.IsCategory && i.Category == Categories.Application).ToArray();
            var data = PAItems.Where(i => !i.IsCategory && i.Category == Categories.Data).ToArray();
            var appset = PAItems.Where(i => !i.IsCategory && i.Category == Categories.Windows).ToArray();

            PAItem sysScanning = sys.Where(i => i.State == PAState.Scanning).FirstOrDefault();
            PAItem sysStillWaiting = sys.Where(i => i.State == PAState.Scanning || i.State == PAState.Waiting || i.State == PAState.Stop).FirstOrDefault();
            PAItem sysNotDone = sys.Where(i => i.OptimizeNeeded).FirstOrDefault();

            PAItem dataScanning = data.Where(i => i.State == PAState.Scanning).FirstOrDefault();
            PAItem dataStillWaiting = data.Where(i => i.State == PAState.Scanning || i.State == PAState.Waiting || i.State == PAState.Stop).FirstOrDefault();
            PAItem dataNotDone = data.Where(i => i.OptimizeNeeded).FirstOrDefault();

            PAItem appsetScanning = appset.Where(i => i.State == PAState.Scanning).FirstOrDefault();
            PAItem appsetStillWaiting = appset.Where(i => i.State == PAState.Scanning || i.State == PAState.Waiting || i.State == PAState.Stop).FirstOrDefault();
            PAItem appsetNotDone = appset.Where(i => i.OptimizeNeeded).FirstOrDefault();

            foreach (PAItem cat in cats)
            {
                switch (cat.Category)
                {
                    case Categories.Application:
                        {
                            if (sysScanning != null)
                            {
                                cat.State = PAState.Scanning;
                            }
                            else if (sysStillWaiting != null)
                            {
                                // Keep spinning...
                            }
                            else
                            {
                                if (sysNotDone != null)
                                {
                                    cat.OptimizeNeeded = true;
                                }
                                else
                                {
                                    cat.OptimizeNeeded = false;
                                }
                                cat.State = PAState.Done;
                            }
                            break;
                        }
                    case Categories.Data:
                        {
                            if (dataScanning != null)
                            {
                                cat.State = PAState.Scanning;
                            }
                            else if (dataStillWaiting != null)
                            {
                                // Keep spinning...
                            }
                            else
                            {
                                if (dataNotDone != null)
                                {
                                    cat.OptimizeNeeded = true;
                                }
                                else
                                {
                                    cat.OptimizeNeeded = false;
                                }
                                cat.State = PAState.Done;
                            }
                            break;
                        }
                    case Categories.Windows:
                        {
                            if (appsetScanning != null)
                            {
                                cat.State = PAState.Scanning;
                            }
                            else if (appsetStillWaiting != null)
                            {
                                // Keep spinning...
                            }
                            else
                            {
                                if (appsetNotDone != null)
                                {
                                    cat.OptimizeNeeded = true;
                                }
                                else
                                {
                                    cat.OptimizeNeeded = false;
                                }
                                cat.State = PAState.Done;
                            }
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// New rows start Waiting and get their category in InsertAcceleratableItem.
        /// </summary>
        private PAItem CreatePAItem(String name, CategoryType type, Icon icon, UInt32 handle)
        {
            return new PAItem
            {
                State = PAState.Waiting,
                ItemName = name,
                ExeIcon = icon,
                ItemHandle = handle,
                IsSubItem = true,
                SeperatorVisible = true

            };
        }

        /// <summary>
        /// For each category, the fraction of its rows not needing optimization over the inserted
        /// count: 3 of 4 gives 0.75, and an empty category gives 1. Each assignment goes through a
        /// property setter, so listeners are notified three times.
        /// </summary>
        private void CalculateOptimizePercentages()
        {
            double appCount = 0;
            double dataCount = 0;
            double sysCount = 0;

            foreach (PAItem item in PAItems)
            {
                if (!item.IsCategory)
                {
                    switch (item.Category)
                    {
                        case Categories.Application:
                            {
                                appCount += item.OptimizeNeeded ? 0 : 1;
                                break;
                            }
                        case Categories.Data:
                            {
                                dataCount += item.OptimizeNeeded ? 0 : 1;
                                break;
                            }
                        case Categories.Windows:
                        {
                            sysCount += item.OptimizeNeeded ? 0 : 1;
                            break;
                        }
                    }
                }
            }

            WindowsPercent = numWindowsAcceleratableItems == 0 ? 1 : sysCount / numWindowsAcceleratableItems;
            DataPercent = numDataAcceleratableItems == 0 ? 1 : dataCount / numDataAcceleratableItems;
            AppsPercent = numAppsAcceleratableItems == 0 ? 1 : appCount / numAppsAcceleratableItems;

        }
        #endregion

    }
}

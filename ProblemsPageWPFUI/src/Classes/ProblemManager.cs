/*
 * Wraps exports of the native StatusMonitor.dll in static methods and turns their results into
 * ProblemGroup collections for the WPF views. Each wrapper loads the library from the application
 * base directory, looks up one export by name, binds it to a private delegate and calls it. Two
 * static handles carry list state between calls: foundProblemHandle from GetProblemsListHandle and
 * fixedProblemHandle from GetFixedProblemInfo, so the matching get-handle call must come first.
 * GetAllProblems also stores its result, and NotifySelectedProblemChange counts selections in it.
 * Win32MessageHost places a native child window inside WPF and reports message 100 through an
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;

namespace ProblemsPageWPFUI.Classes
{
    public static class ProblemManager
    {
        /// <summary>
        /// Carries the number of selected problems. The public ProblemSelectedChangedEvent stores
        /// subscribers in the private ReloadProblemEventHandler, which NotifySelectedProblemChange
        /// invokes.
        /// </summary>
        public delegate void ProblemSelectedChangedHandler(int count);
        public static event ProblemSelectedChangedHandler ProblemSelectedChangedEvent
        {
            add { ReloadProblemEventHandler += value; }
            remove { ReloadProblemEventHandler -= value; }
        }
        private static event ProblemSelectedChangedHandler ReloadProblemEventHandler;

        /// <summary>
        /// Parameterless reload notice. The public ReloadProblemEvent stores subscribers in
        /// ReloadProblemTableEventHandler, and only ReloadProblems invokes it.
        /// </summary>
        public delegate void ReloadProblemHandler();
        public static event ReloadProblemHandler ReloadProblemEvent
        {
            add { ReloadProblemTableEventHandler += value; }
            remove { ReloadProblemTableEventHandler -= value; }
        }
        private static event ReloadProblemHandler ReloadProblemTableEventHandler;

        /// <summary>
        /// Calls every subscriber synchronously on the caller's thread and does nothing when there
        /// are none.
        /// </summary>
        public static void ReloadProblems()
        {
            if (ReloadProblemTableEventHandler != null)
            {
                ReloadProblemTableEventHandler();
            }
        }

        /// <summary>
        /// Counts selected problems across all groups of the last GetAllProblems result. For
        /// example, groups of 3 and 2 items with one selected in each report 2. Before any
        /// GetAllProblems call, subscribers are still called, with 0.
        /// </summary>
        public static void NotifySelectedProblemChange()
        {
            int selectedCount = 0;
            if (problemList != null)
            {
                foreach (var group in problemList)
                {
                    foreach (var item in group.ProblemItems)
                    {
                        if (item.IsSelected)
                        {
                            selectedCount++;
                        }
                    }
                }
            }
            if (ReloadProblemEventHandler != null)
            {
                ReloadProblemEventHandler(selectedCount);
            }
        }
        /// <summary>
        /// Win32 WS_CHILD style bit (0x40000000), passed by Win32MessageHost so its window is
        /// created as a child of the WPF parent handle.
        /// </summary>
        internal const Int32 WS_CHILD = 1073741824;
        /// <summary>
        /// Last collection built by GetAllProblems; NotifySelectedProblemChange is its only reader.
        /// </summary>
        static ObservableCollection<ProblemGroup> problemList;
        /// <summary>
        /// Fixed-list handle set by GetFixedProblemInfo. It is 0 until that call reaches the
        /// library, and it keeps its value after CloseFixedProblem.
        /// </summary>
        static int fixedProblemHandle = 0;
        /// <summary>
        /// Found-list handle set by GetProblemsListHandle and passed to every found-list call. It
        /// is 0 until then and keeps its value after CloseProblemListHandle.
        /// </summary>
        static int foundProblemHandle = 0;
        /// <summary>
        /// Loads by ANSI path and returns the module handle as an int. Each wrapper treats 0 as a
        /// failed load.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        /// <summary>
        /// Looks up an export by its ANSI name; the pointer goes straight to
        /// Marshal.GetDelegateForFunctionPointer.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(int hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(int hModule);

        /// <summary>
        /// CreateWindowEx and DestroyWindow are called by Win32MessageHost to create and destroy
        /// its hosted window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr CreateWindowEx(
            int exStyle,
            string className,
            string windowName,
            int style,
            int x, int y,
            int width, int height,
            IntPtr hwndParent,
            IntPtr hMenu, IntPtr hInstance,
            [MarshalAs(UnmanagedType.AsAny)] Object pvParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern Boolean DestroyWindow(IntPtr hwnd);

        [DllImport("kernel32.dll")]
        public static extern void OutputDebugString(string lpOutputString);

        /// <summary>
        /// Marks or unmarks the entry at index in the current found list, turning the bool into 1
        /// or 0 for the native int parameter. If the library does not load, nothing happens and no
        /// error is reported.
        /// </summary>
        public static void SetShouldFixedIndex(int index, bool selected)
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {

                IntPtr intPtr = GetProcAddress(hmodule, "SetShouldFixedByIndex");
                SetShouldFixedByIndexHandler SetShouldFixedIndex =
                    (SetShouldFixedByIndexHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(SetShouldFixedByIndexHandler));
                int selectNumber = selected ? 1 : 0;
                SetShouldFixedIndex(foundProblemHandle, index, selectNumber);
            }
        }


        /// <summary>
        /// Runs the native fix and returns its result. FixType.Selected passes the found-list
        /// handle, the same one SetShouldFixedIndex marks entries on; every other mode passes 0.
        /// Returns false when the library does not load.
        /// </summary>
        public static bool FixFoundProblem(FixType mode)
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "FixFoundProblems");
                FixFoundProblemsHandler fixProblems =
                    (FixFoundProblemsHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(FixFoundProblemsHandler));
                if (mode == FixType.Selected)
                    return fixProblems(foundProblemHandle);
                else
                    return fixProblems(0);
            }
            return false;
        }

        /// <summary>
        /// Calls the ScanNow export, which takes no list handle, and returns its bool result, or
        /// false when the library cannot be loaded.
        /// </summary>
        public static bool ScanNow()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return false;
            }

            IntPtr intPtr = GetProcAddress(hmodule, "ScanNow");
            DelegateScanNow scanNow =
                (DelegateScanNow)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(DelegateScanNow));
            return scanNow();
        }

        /// <summary>
        /// Passes uProblemIndex and the stored found-list handle to the StopMonitorProblem export.
        /// If the library fails to load, nothing happens.
        /// </summary>
        public static void StopMonitorProblem(int uProblemIndex)
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "StopMonitorProblem");
                DelegateStopMonitorProblem stopMonitorProblem =
                    (DelegateStopMonitorProblem)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(DelegateStopMonitorProblem));
                stopMonitorProblem(foundProblemHandle, uProblemIndex);
            }
        }

        /// <summary>
        /// Obtains a new found list, stores its handle for the other found-list calls and returns
        /// it. If the library does not load, it returns 0 and leaves the stored handle unchanged.
        /// Call it before GetProblemsCount and GetAllProblems.
        /// </summary>
        public static int GetProblemsListHandle()
        {

            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {

                IntPtr intPtr = GetProcAddress(hmodule, "GetFoundProblemList");
                GetProblemListHandler getProblemList =
                    (GetProblemListHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(GetProblemListHandler));
                foundProblemHandle = getProblemList();
                return foundProblemHandle;

            }
            return 0;
        }

        /// <summary>
        /// Passes the stored found-list handle to CloseFoundProblemList. Call it after reading,
        /// because later found-list calls keep using the same stored value.
        /// </summary>
        public static void CloseProblemListHandle()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {

                IntPtr intPtr = GetProcAddress(hmodule, "CloseFoundProblemList");
                CloseProblemListHandler closeProblemList =
                    (CloseProblemListHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(CloseProblemListHandler));
                closeProblemList(foundProblemHandle);

            }
        }

        /// <summary>
        /// Returns the entry count of the current found list, the value GetAllProblems expects as
        /// its count. Returns -1, unlike the 0 from GetFixedProblemsCount, when the library does
        /// not load.
        /// </summary>
        public static int GetProblemsCount()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return -1;
            }
            IntPtr intPtr = GetProcAddress(hmodule, "GetFoundProblemListSize");
            GetProblemTotalCount getProblemCount =
                (GetProblemTotalCount)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(GetProblemTotalCount));
            return getProblemCount(foundProblemHandle);
        }

        /// <summary>
        /// Calls the StopTasks export and returns its result, or false when the library cannot be
        /// loaded.
        /// </summary>
        public static bool StopFixing()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return false;
            }

            IntPtr intPtr = GetProcAddress(hmodule, "StopTasks");
            StopFix stopFix =
                (StopFix)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(StopFix));

            return stopFix();
        }
        /// <summary>
        /// Calls the ClearMessages export with no arguments and returns quietly if the library does
        /// not load.
        /// </summary>
        public static void ClearMsgs()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return;
            }

            IntPtr intPtr = GetProcAddress(hmodule, "ClearMessages");
            ClearMsg clearMsgs =
                (ClearMsg)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(ClearMsg));
            clearMsgs();
        }
        /// <summary>
        /// Reads count entries from the found list and groups them by display text. For each index
        /// the export fills two int buffers and three 1024-character text buffers; the first int
        /// becomes the ProblemGroupType and the second the task index. For example, count 3 with
        /// group types A, B, A yields two groups, the first holding indices 0 and 2. Returns null
        /// when the library does not load.
        /// </summary>
        public static ObservableCollection<ProblemGroup> GetAllProblems(int count)
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return null;
            }

            IntPtr intPtr = GetProcAddress(hmodule, "GetFoundProblemByIndex");
            GetProblem getAllProblems =
                (GetProblem)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(GetProblem));

            // 由非托管代码传入 必须分配内存
            IntPtr iBackEngineID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)));
            // Both int buffers are allocated once, reused for every index and freed after the
            // loop.
            IntPtr kind = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)));
            // The StringBuilders are reused for every index; ToString copies the current text into
            // each Problem. The 1024 passed as each length matches their capacity.
            StringBuilder problemText = new StringBuilder(1024);
            StringBuilder problemTooltip = new StringBuilder(1024);
            StringBuilder strToolName = new StringBuilder(1024);

            ObservableCollection<ProblemGroup> problemGroup =
                new ObservableCollection<ProblemGroup>();
            Dictionary<string, ProblemGroup> problemGroupMap =
                new Dictionary<string, ProblemGroup>();

            for (int i = 0; i < count; i++)
            {
                getAllProblems(foundProblemHandle, i, iBackEngineID, kind,
                    problemText, 1024, problemTooltip, 1024, strToolName, 1024);

                int backEngineID = Marshal.ReadInt32(iBackEngineID);
                int kindType = Marshal.ReadInt32(kind);
                // The cast accepts any int; an id with no named enum value gives a numeric name,
                // and DisplayString then looks up "IDS_" plus that number.
                string groupName = ((ProblemGroupType)backEngineID).ToString();

                ProblemGroupType ProblemGroupType = (ProblemGroupType)backEngineID;
                // Groups are keyed on this localized upper-case text, so enum values whose
                // resources give the same text share one group.
                groupName = ProblemGroupType.DisplayString();

                Problem problemInfo = new Problem();
                // Index keeps the native list position, so it can be passed back to the
                // index-based calls.
                problemInfo.Index = i;
                problemInfo.TaskIndex = (Problem.StatusMonitorTaskIndex)kindType;
                problemInfo.Name = strToolName.ToString();
                problemInfo.Description = problemText.ToString();
                problemInfo.Icon = Problem.GetIconFromTaskIndex(problemInfo.TaskIndex);
                // The dictionary finds an existing group without scanning. Each Problem gets a
                // back reference to its group on both branches.
                if (!problemGroupMap.ContainsKey(groupName))
                {
                    ProblemGroup group = new ProblemGroup();
                    group.Name = groupName;
                    group.ProblemItems = new ObservableCollection<Problem>();
                    group.ProblemItems.Add(problemInfo);
                    problemInfo.Group = group;
                    problemGroupMap.Add(groupName, group);
                }
                else
                {
                    problemGroupMap[groupName].ProblemItems.Add(problemInfo);
                    problemInfo.Group = problemGroupMap[groupName];
                }

            }

            // Groups are copied into the bindable collection only after every entry has been read.
            foreach (KeyValuePair<string, ProblemGroup> p in problemGroupMap)
            {
                problemGroup.Add(p.Value);
            }

            Marshal.FreeHGlobal(iBackEngineID);
            Marshal.FreeHGlobal(kind);
            problemList = problemGroup;
            return problemGroup;
        }

        public static void GetProgressMessageTest(out int messageType, out int progress, out string message)
        { messageType = 5; progress = 6; message = "hello"; }
        /// <summary>
        /// Fills message from the GetProgressMsg export. message starts as a default MSGPROGRESS,
        /// so the out value is set even when the library does not load, and the method then returns
        /// false.
        /// </summary>
        public static bool GetProgressMessage(out MSGPROGRESS message)
        {
            bool ret = false;
            message = new MSGPROGRESS(); ;
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "GetProgressMsg");
                GetProgress getProgress =
                (GetProgress)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(GetProgress));

                ret = getProgress(out message);
            }
            return ret;
        }

        /// <summary>
        /// Obtains a new fixed list, stores its handle and returns it, or 0 when the library does
        /// not load. Call it before GetFixedProblemsCount, GetFixedProblemsByIndex and
        /// CloseFixedProblem.
        /// </summary>
        public static int GetFixedProblemInfo()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "GetFixedProblemList");
                GetFixedProblemListHandler getProblemList =
                    (GetFixedProblemListHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(GetFixedProblemListHandler));
                fixedProblemHandle = getProblemList();
                return fixedProblemHandle;
            }
            return 0;
        }

        /// <summary>
        /// Entry count of the current fixed list; returns 0 when the library does not load.
        /// </summary>
        public static int GetFixedProblemsCount()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "GetFixedProblemListSize");
                GetFixedProblemsCountHandler fixedProblemsCount = (GetFixedProblemsCountHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(GetFixedProblemsCountHandler));
                return fixedProblemsCount(fixedProblemHandle);
            }
            return 0;
        }

        /// <summary>
        /// Builds one group titled by IDS_OPTIMIZATION holding count fixed problems with name,
        /// description and detail text. The group is created before the library loads, so a failed
        /// load still returns a collection with one empty group.
        /// </summary>
        public static ObservableCollection<ProblemGroup> GetFixedProblemsByIndex(int count)
        {
            ObservableCollection<ProblemGroup> problemGroup = new ObservableCollection<ProblemGroup>();
            ProblemGroup problems = new ProblemGroup();
            problems.Name = ProblemsPageWPFUI.Properties.Resources.IDS_OPTIMIZATION;
            problems.ProblemItems = new ObservableCollection<Problem>();
            problemGroup.Add(problems);
            StringBuilder problemText = new StringBuilder(1024);
            // The detail buffer holds 1024 * 80 = 81,920 characters, and the same figure is passed
            // as its length.
            StringBuilder problemDetail = new StringBuilder(1024 * 80);
            StringBuilder problemName = new StringBuilder(1024);
            IntPtr iBackEngineID = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)));

            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "GetFixedProblemByIndex");
                GetFixedProblemHandler fixedProblem =
                    (GetFixedProblemHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(GetFixedProblemHandler));

                for (int i = 0; i < count; i++)
                {
                    fixedProblem(fixedProblemHandle, i, iBackEngineID,
                        problemName, 1024, problemText,
                        1024, problemDetail, 1024 * 80);

                    Problem problem = new Problem();
                    problem.Name = problemName.ToString();
                    problem.Description = problemText.ToString();
                    problem.Detail = problemDetail.ToString();
                    // The StringBuilders are reused for every index, so ToString copies each
                    // entry's text before the next call overwrites it.
                    problems.ProblemItems.Add(problem);
                }
            }
            Marshal.FreeHGlobal(iBackEngineID);
            return problemGroup;
        }

        /// <summary>
        /// Passes the stored fixed-list handle to CloseFixedProblemList and does nothing when the
        /// library does not load.
        /// </summary>
        public static void CloseFixedProblem()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule != 0)
            {
                IntPtr intPtr = GetProcAddress(hmodule, "CloseFixedProblemList");
                CloseFixedProblemListHandler closeFixedProblemList =
                    (CloseFixedProblemListHandler)Marshal.GetDelegateForFunctionPointer(
                    intPtr, typeof(CloseFixedProblemListHandler));
                closeFixedProblemList(fixedProblemHandle);
            }
        }


        /// <summary>
        /// Stdcall signature for GetFoundProblemByIndex. Each StringBuilder is followed by its
        /// capacity in characters, and with no CharSet given the text uses the default Ansi
        /// marshaling.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate bool GetProblem(int handle, int index, IntPtr kind,
            IntPtr iEngineID, StringBuilder bstrProblemText,
            int iProblemTextBufferLength,
            StringBuilder bstrProblemTooltip,
            int iTooltipBufferLength,
            StringBuilder strToolName,
            int iToolNameLength);

        /// <summary>
        /// Delegates without UnmanagedFunctionPointer use the platform default calling convention.
        /// Each one matches an export that the wrappers look up by name.
        /// </summary>
        private delegate int GetProblemListHandler();

        private delegate void CloseProblemListHandler(int handle);
        private delegate int GetProblemTotalCount(int handle);
        private delegate void ClearMsg();
        private delegate bool StopFix();
        private delegate bool FixFoundProblemsHandler(int handle);
        private delegate void SetShouldFixedByIndexHandler(int handle, int index, int selected);
        private delegate bool GetProgress(out MSGPROGRESS message);
        private delegate int GetFixedProblemListHandler();
        private delegate int GetFixedProblemsCountHandler(int handle);

        /// <summary>
        /// Stdcall signature for GetFixedProblemByIndex; GetFixedProblemsByIndex ignores the uint
        /// result.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint GetFixedProblemHandler(int handle, int index,
            IntPtr state, StringBuilder bstrProblemText,
            int iProblemTextBufferLength,
            StringBuilder bstrProblemTooltip,
            int iProblemTooltipBufferLength,
            StringBuilder strToolName,
            int ToolNameBufferLength);
        private delegate void CloseFixedProblemListHandler(int handle);

        private delegate bool DelegateScanNow();
        private delegate void DelegateStopMonitorProblem(int handle, int uProblemIndex);

        /// <summary>
        /// The native GetScanMode result is cast straight to this enum, so member order sets the
        /// values 0, 1 and 2 it maps to.
        /// </summary>
        public enum SCANMODE
        {
            ScanAndFix,
            ScanOnly,
            Manual
        }
        private delegate SCANMODE DelegateGetScanMode();
        /// <summary>
        /// Returns the library's current scan mode, or ScanAndFix when the library cannot be
        /// loaded.
        /// </summary>
        public static SCANMODE GetScanMode()
        {
            int hmodule = LoadLibrary(AppDomain.CurrentDomain.BaseDirectory + "StatusMonitor.dll");
            if (hmodule == 0)
            {
                return SCANMODE.ScanAndFix;
            }

            IntPtr intPtr = GetProcAddress(hmodule, "GetScanMode");
            DelegateGetScanMode getScanMode =
                (DelegateGetScanMode)Marshal.GetDelegateForFunctionPointer(
                intPtr, typeof(DelegateGetScanMode));
            return getScanMode();
        }


        /// <summary>
        /// Walks the list and returns true at the first group whose Name equals groupName by
        /// ordinal string comparison; returns false for an empty list.
        /// </summary>
        private static bool GroupContained(ObservableCollection<ProblemGroup> list, string groupName)
        {
            foreach (ProblemGroup group in list)
            {
                if (group.Name == groupName)
                {
                    return true;
                }
            }
            return false;

        }
    }

    // Win32 message
    public class Win32MessageHost : HwndHost
    {
        /// <summary>
        /// Hosts a 1x1 Win32 STATIC child window in the WPF tree, giving it a native handle that
        /// can receive messages.
        /// </summary>
        public delegate void UpdateProgressHandler(object sender, string text);
        public event UpdateProgressHandler UpdateProgressEvent;
        IntPtr hWndMessage = IntPtr.Zero;

        public Win32MessageHost()
        {
        }

        /// <summary>
        /// Creates the child window under the WPF parent handle. The returned HandleRef ties that
        /// handle to this host, and hWndMessage keeps a copy.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            hWndMessage = ProblemManager.CreateWindowEx(
                   0, "STATIC", "",
                   ProblemManager.WS_CHILD,
                   0, 0,
                   1, 1,
                   hwndParent.Handle,
                   IntPtr.Zero,
                   IntPtr.Zero,
                   0);

            return new HandleRef(this, hWndMessage);
        }

        /// <summary>
        /// Destroys the window created in BuildWindowCore when WPF tears the host down.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            ProblemManager.DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// Message 100 raises UpdateProgressEvent with wParam and lParam as text. handled stays
        /// false for every message and zero is returned, so WPF keeps its normal processing.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            handled = false;

            switch (msg)
            {
                case 100:
                    if (UpdateProgressEvent != null)
                    {
                        UpdateProgressEvent(this,
                            "recived message: msg,100 wParam," + wParam.ToString() +
                            " lParam," + lParam.ToString());
                    }
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }
    }
}

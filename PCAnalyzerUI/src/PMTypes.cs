using System.Runtime.InteropServices;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Session summary filled by ProcessManagerEngine.dll (pmInitSessionData). The native layout is
    /// not in the tree; the fields are the ones the UI reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PMSESSIONINFO
    {
        public uint dwRecordCount;
        public uint dwStart;
        public uint dwAverageCPU;
        public uint dwAverageMem;
        public uint dwAverageDisk;
        public uint dwTotalCPU;
        public uint dwTotalDisk;
        public uint dwTotalMem;
        public bool bIsShutdown;
    }

    /// <summary>
    /// One process record of a session (pmGetRecordEx).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PMSESSIONRECORD
    {
        public uint dwCPUValue;
        public uint dwDiskIOValue;
        public uint dwMemoryValue;
        public uint dwPid;
        public uint dwProcessType;
        public uint dwRecordId;
        public uint dwStartTime;
        public uint dwStopTime;
        public uint dwSystemLoad;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strPath;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strProcessName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strArguments;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string strServiceName;
    }

    /// <summary>
    /// Field attributes returned by pmGetFieldInfo; the UI only hands them on.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PMFIELDINFO
    {
    }

    /// <summary>
    /// 0 and 1 are the native session indexes (startup, shutdown).
    /// </summary>
    public enum PM_STATE
    {
        PM_STARTUP = 0,
        PM_SHUTDOWN = 1,
        PM_ACTIVE = 2
    }

    /// <summary>
    /// Sort value of the session grids, in the order of the sort combo's items.
    /// </summary>
    public enum SORT_VALUE_TYPE
    {
        SVT_CPU = 0,
        SVT_DISK = 1,
        SVT_MEMORY = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}

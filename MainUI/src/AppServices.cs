/*
 * Declares the native entry points of AQSCEngine.dll and the data shapes they fill, covering
 * installed security programs, the current user account, Windows Update settings, UAC and firewall
 * state. Each entry point returns an int and writes its result through an out parameter, so every
 * struct here has to match its native layout field for field. The count calls return a
 * SecurityProgramCount_struct holding a ResultsSetId_int, which has the same type as the set id
 * that GetNextInstalledSecurityProgram takes. The remaining enums, constants and Win32 structs are
 * shared types for the UI.
 */
using System;
using System.Runtime.InteropServices;
using BELVIVEL.Common;

namespace MainUI
{
    internal static class AQSCInterop
    {
        /// <summary>
        /// All imports use default marshalling: out structs are copied back from native memory
        /// after the call, and a C# bool argument crosses as a four-byte Win32 BOOL. The optional
        /// last argument is false when a caller leaves it out.
        /// </summary>
        [DllImport("AQSCEngine.dll", EntryPoint = "GetInstalledAVProgramsCount")]
        public static extern int GetInstalledAVProgramsCount(out SecurityProgramCount_struct p_SecurityProgramCount_struct, int ReuseResultsSetId_int, bool RetainResultsForEnumeration_bool = false);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetInstalledASProgramsCount")]
        public static extern int GetInstalledASProgramsCount(out SecurityProgramCount_struct p_SecurityProgramCount_struct, int ReuseResultsSetId_int, bool RetainResultsForEnumeration_bool = false);

        /// <summary>
        /// A general form of the two calls above, with the program type to count as its first
        /// argument; the type crosses as the enum's underlying int, so ProgramTypeFirewall is sent
        /// as 4.
        /// </summary>
        [DllImport("AQSCEngine.dll", EntryPoint = "GetInstalledSecurityProgramsCount")]
        public static extern int GetInstalledSecurityProgramsCount(SecurityProgramType_enum Requested_SecurityProgramType_enum, out SecurityProgramCount_struct p_SecurityProgramCount_struct, int ReuseResultsSetId_int, bool RetainResultsForEnumeration_bool = false);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetNextInstalledSecurityProgram")]
        public static extern int GetNextInstalledSecurityProgram(int ResultSetId_int, out SecurityProgramInfo_struct p_SecurityProgramInfo_struct);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetUserInfo")]
        public static extern int GetUserInfo(out UserInfo_struct p_UserInfo_struct);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetWindowsUpdateInfo")]
        public static extern int GetWindowsUpdateInfo(out WindowsUpdateInfo_struct p_WindowsUpdateInfo_struct);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetUserAccountControlInfo")]
        public static extern int GetUserAccountControlInfo(out bool p_IsUserAccountControlEnabled_bool);

        [DllImport("AQSCEngine.dll", EntryPoint = "GetWindowsFirewallState")]
        public static extern int GetWindowsFirewallState(out bool p_IsWindowsFirewallEnabled_bool);
    }

    public enum DeviceState
    {
        Online = 0,
        Offline = 1,
        UpdateNeeded = 2,
        Pending = 3,
        None = 4,
    }

    internal static class ERROR
    {
        /// <summary>
        /// These are the standard Win32 system error codes of the same names, for example 259 for
        /// ERROR_NO_MORE_ITEMS.
        /// </summary>
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_ACCESS_DENIED = 5;
        public const int ERROR_BAD_FORMAT = 11;
        public const int ERROR_OUTOFMEMORY = 14;
        public const int ERROR_CRC = 23;
        public const int ERROR_BAD_LENGTH = 24;
        public const int ERROR_INSUFFICIENT_BUFFER = 122;
        public const int ERROR_ALREADY_EXISTS = 183;
        public const int ERROR_NO_MORE_ITEMS = 259;
    }

    /// <summary>
    /// Only the first two members have explicit values; the rest count on from zero, so InstallAuto
    /// is 1, DownloadOnly 2, CheckOnly 3 and NeverCheck 4.
    /// </summary>
    internal enum ImportantUpdatesSetting_enum
    {
        ImportantUpdatesError = -1,
        ImportantUpdatesUnknown = 0,
        ImportantUpdatesInstallAuto,
        ImportantUpdatesDownloadOnly,
        ImportantUpdatesCheckOnly,
        ImportantUpdatesNeverCheck,
    }

    /// <summary>
    /// Mirrors the Win32 MINMAXINFO layout of five POINT pairs; the field order must stay as it is
    /// for the struct to map onto native memory.
    /// </summary>
    internal struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    /// <summary>
    /// The values match the Win32 MONITOR_DEFAULTTO* flags taken by MonitorFromWindow.
    /// </summary>
    [Flags]
    internal enum MONITOR : uint
    {
        DEFAULTTONULL = 0,
        DEFAULTTOPRIMARY = 1,
        DEFAULTTONEAREST = 2,
    }

    public struct POINT
    {
        public int x;
        public int y;
    }

    internal struct SecurityProgramCount_struct
    {
        public int NumSecurityPrograms_int;
        public int SecurityProgramType_int;
        public int ResultsSetId_int;
    }

    internal struct SecurityProgramInfo_struct
    {
        /// <summary>
        /// ByValTStr with SizeConst 250 marshals the name as an inline fixed character buffer
        /// rather than a pointer, so the native struct must hold an array of exactly that length at
        /// this position.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 250)]
        public string SecurityProgramDisplayName_string;
        public uint ProductStateBits_UInt32;
        public SecurityProgramStatus_enum Current_SecurityProgramStatus_enum;
    }

    public enum SecurityProgramStatus_enum
    {
        ProgramStatusError = -1,
        ProgramStatusUnknown = 0,
        ProgramStatusOffAndDefsUnknown = 1,
        ProgramStatusOffAndStale = 2,
        ProgramStatusOffButUpToDate = 3,
        ProgramStatusOnButStale = 4,
        ProgramStatusOnAndUpToDate = 5,
    }

    public enum SecurityProgramType_enum
    {
        ProgramTypeError = -1,
        ProgramTypeUnknown = 0,
        ProgramTypeAntiMalware = 1,
        ProgramTypeAntiVirus = 2,
        ProgramTypeAntiSpyware = 3,
        ProgramTypeFirewall = 4,
    }

    internal struct UserInfo_struct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 250)]
        public string UserAccountName_string;
        public uint PasswordAgeInSeconds_UInt32;
        public int PrivilegeLevel_Int32;
        public uint UserInfo1Flags_UInt32;
        public int NumberOfLogOns_Int32;
        /// <summary>
        /// A bool field in a marshalled struct defaults to a four-byte Win32 BOOL, the same size as
        /// the int fields before it.
        /// </summary>
        public bool UserAccountControlOn_bool;
    }

    /// <summary>
    /// Implicit values run UNKNOWN 0, XP 1, VISTA 2, WIN7 3 and FUTURE 4.
    /// </summary>
    public enum WINOS
    {
        UNKNOWN = 0,
        XP,
        VISTA,
        WIN7,
        FUTURE,
    }

    internal struct WindowsUpdateInfo_struct
    {
        /// <summary>
        /// Both timestamps come back as text in inline 40-character buffers, not as DateTime
        /// values.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Detect_LastSuccessTime_string;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Install_LastSuccessTime_string;
        public ImportantUpdatesSetting_enum m_ImportantUpdatesSetting_enum;
    }
}

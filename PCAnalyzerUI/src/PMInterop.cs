/*
 * Declares cdecl P/Invoke entry points into ProcessManagerEngine.dll for ETW session data. They
 * cover checking and switching ETW, opening a session by index, choosing fields and reading their
 * info, fetching records and releasing the session. SetLastError lets Marshal.GetLastWin32Error
 * report the native error after a call.
 */
using System;
using System.Runtime.InteropServices;

namespace PCAnalyzerUI
{
    class PMInterop
    {
        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 pmGetETWStatus();

        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool pmInitSessionData(uint i_uSessionIndex, ref PMSESSIONINFO o_rSessionInfo);

        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool pmDeInitSessionData();

        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pmGetRecordEx(uint i_uItemIndex, ref PMSESSIONRECORD o_rRecord);

        /// <summary>
        /// The uint array is passed as a pointer to its first element, and i_uCount tells the
        /// native side how many entries to read.
        /// </summary>
        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool pmSetFields(uint[] i_puFieldIndices, uint i_uCount);

        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool pmGetFieldInfo(uint i_uFieldIndex, ref PMFIELDINFO o_pFieldInfo);

        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pmGetFieldCount();

        /// <summary>
        /// bool parameters and returns are marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("ProcessManagerEngine.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool pmTurnOnETW(bool i_bTurnOn);
    }
}

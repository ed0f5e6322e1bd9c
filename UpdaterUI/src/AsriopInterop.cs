/*
 * Declares P/Invoke entry points into one native library, all stdcall with SetLastError set so
 * Marshal.GetLastWin32Error can read the native error code after a call. Strings cross the
 * boundary as ANSI (LPStr), so characters outside the system code page may be lost.
 */
using System.Runtime.InteropServices;
using BELVIVEL.Common;

namespace UpdaterUI
{
    public class AsriopInterop
    {
        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "RC", CallingConvention = CallingConvention.StdCall)]
        public static extern int RC(
            [MarshalAs(UnmanagedType.LPStr)] string i_sEmailAddress);

        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "RG", CallingConvention = CallingConvention.StdCall)]
        public static extern int RG(ref INTEROP_REGISTRATIONDATA io_tagRegData);

        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "SS", CallingConvention = CallingConvention.StdCall)]
        public static extern int SS([MarshalAs(UnmanagedType.LPStr)] string i_sSerialNumber);

        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "SNC", CallingConvention = CallingConvention.StdCall)]
        public static extern int SNC();

        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "UCSD", CallingConvention = CallingConvention.StdCall)]
        public static extern int UCSD();

        /// <summary>
        /// The struct is passed by reference and filled in place; Url reads its sNumber and
        /// nSubDaysLeft fields and ignores the int result.
        /// </summary>
        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "GSND", CallingConvention = CallingConvention.StdCall)]
        public static extern int GSND(ref INTEROP_SERIALNUMBERDATA io_SerialNumberData);

        /// <summary>
        /// The marshaler copies the returned pointer into a managed string and then frees the
        /// native memory with CoTaskMemFree.
        /// </summary>
        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "GU", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GU([MarshalAs(UnmanagedType.LPStr)] string i_sUrlType);

        [DllImport("ASRIOP2.dll", SetLastError = true, EntryPoint = "DASN", CallingConvention = CallingConvention.StdCall)]
        public static extern int DASN();
    }
}

/*
 * Declares native functions imported from ASRIOP.dll and a struct that GSND fills through its out
 * parameter; each function returns an int.
 */
using System;

namespace BELVIVEL.Common
{
    public static class ASRIOP
    {
        [System.Runtime.InteropServices.DllImport("ASRIOP.dll")]
        public static extern int GSND(out SERIALNUMBERDATA pSerialNumberData);
        [System.Runtime.InteropServices.DllImport("ASRIOP.dll")]
        public static extern int SNC(IntPtr hWnd, bool bSilent = false);
        [System.Runtime.InteropServices.DllImport("ASRIOP.dll")]
        public static extern int CSN(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("ASRIOP.dll")]
        public static extern int RC(IntPtr hWnd);
    }

    public struct SERIALNUMBERDATA
    {
        /// <summary>
        /// ByValTStr stores the string inline in a 50-character null-terminated buffer, so at most
        /// 49 characters arrive; field order must match the native layout.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 50)]
        public string SerialNumber;
        public int TrialDaysLeft;
        public int SubscriptionDaysLeft;
        public ACTIVATION Activation;
    };
}

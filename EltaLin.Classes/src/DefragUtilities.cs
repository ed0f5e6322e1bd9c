using System;
using System.Runtime.InteropServices;

namespace EltaLin.Classes
{
    /// <summary>
    /// Calls into a native library that must be found on the normal DLL search path when first
    /// used.
    /// </summary>
    class DefragUtilities
    {
        /// <summary>
        /// Required to install the driver
        /// </summary>
        /// <param name="sInstallDir"></param>
        /// <param name="nEngine"></param>
        [DllImport("Migrate.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void SetDefragEngineIS(String sInstallDir, Int32 nEngine);
    }
}

using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace EltaLin.Classes
{
    /// <summary>
    /// Licence serial entry points in a native library, all called with the cdecl convention.
    /// </summary>
    class SerializationUtilities
    {
        #region Licensing
        /// <summary>
        /// Checks the serial number
        /// </summary>
        /// <param name="sSerial"></param>
        /// <param name="sTrialSerial"></param>
        /// <param name="sRetVal"></param>
        /// <param name="bSilent"></param>
        [DllImport("migrate.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CheckSerialNumber(String sSerial, String sTrialSerial, String sRetVal, bool bSilent);

        /// <summary>
        /// Stores the encrypted serial number in the registry
        /// </summary>
        /// <param name="sInstallDir"></param>
        /// <param name="sSerial"></param>
        [DllImport("migrate.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void StoreSerialNumber(String sInstallDir, String sSerial);

        /// <summary>
        /// Removes serial number from system and activation information
        /// </summary>
        [DllImport("migrate.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void DeleteSerialNumber();

        /// <summary>
        /// Cleans up activation information stored in the registry
        /// </summary>
        [DllImport("migrate.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CleanupActivation();
        #endregion
    }
}

/*
 * Swaps the filter driver files in the current working directory to match the running Windows
 * version and architecture. On setup, when the OS major version is 6 or higher, it saves the
 * KFilter.sys and TFilter.sys files already in place as KFilterXP32.sys and TFilterXP32.sys, then
 * overwrites them with the Vista64 or Vista32 variants. On teardown it restores both files from
 * those XP32 copies. On major versions below 6, such as XP at 5, neither path touches any file.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace EltaLin.Classes
{
    class FirewallUtilities
    {
        /// <summary>
        /// Installs the driver service
        /// </summary>
        [DllImport("MXfwStat.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void InstallNetDefense(String sInstallDir);

        /// <summary>
        /// Starts the driver operations
        /// </summary>
        [DllImport("MXfwStat.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void StartNetDefense(String sInstallDir, bool bEnable, bool bSilent);

        internal static void SetupFirewallDrivers(bool bSetup)
        {
            OperatingSystem osInfo = Environment.OSVersion;
            Version verInfo = osInfo.Version;
            // Every path is built from the process working directory, not the assembly folder, so
            // the caller must run with the working directory set to the folder holding the driver
            // files.
            string strCurrent = Directory.GetCurrentDirectory();
        
            if (bSetup == true)
            {
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (verInfo.Major >= 6)
                    {
                        // The XP32 copy is made only when it is absent, so a second setup run
                        // keeps the first saved file instead of copying the already-swapped Vista
                        // driver over it.
                        if (File.Exists(strCurrent + @"\KFilterXP32.sys") == false)
                        {
                            File.Copy(strCurrent + @"\KFilter.sys", strCurrent + @"\KFilterXP32.sys");
                        }

                        if (File.Exists(strCurrent + @"\TFilterXP32.sys") == false)
                        {
                            File.Copy(strCurrent + @"\TFilter.sys", strCurrent + @"\TFilterXP32.sys");
                        }

                        // The delete is needed because File.Copy without the overwrite flag throws
                        // IOException when the destination exists.
                        File.Delete(strCurrent + @"\KFilter.sys");
                        File.Copy(strCurrent + @"\KFilterVista64.sys", strCurrent + @"\KFilter.sys");

                        File.Delete(strCurrent + @"\TFilter.sys");
                        File.Copy(strCurrent + @"\TFilterVista64.sys", strCurrent + @"\TFilter.sys");
                    }
                }
                else
                {
                    // Same steps as the 64-bit branch; only the Vista32 source files differ.
                    if (verInfo.Major >= 6)
                    {
                        if (File.Exists(strCurrent + @"\KFilterXP32.sys") == false)
                        {
                            File.Copy(strCurrent + @"\KFilter.sys", strCurrent + @"\KFilterXP32.sys");
                        }

                        if (File.Exists(strCurrent + @"\TFilterXP32.sys") == false)
                        {
                            File.Copy(strCurrent + @"\TFilter.sys", strCurrent + @"\TFilterXP32.sys");
                        }

                        File.Delete(strCurrent + @"\KFilter.sys");
                        File.Copy(strCurrent + @"\KFilterVista32.sys", strCurrent + @"\KFilter.sys");

                        File.Delete(strCurrent + @"\TFilter.sys");
                        File.Copy(strCurrent + @"\TFilterVista32.sys", strCurrent + @"\TFilter.sys");
                    }
                }
            }
            else
            {
                // Teardown puts back the files that setup saved as XP32 copies, so it depends on
                // setup having run first.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (verInfo.Major >= 6)
                    {
                        File.Delete(strCurrent + @"\KFilter.sys");
                        File.Copy(strCurrent + @"\KFilterXP32.sys", strCurrent + @"\KFilter.sys");

                        File.Delete(strCurrent + @"\TFilter.sys");
                        File.Copy(strCurrent + @"\TFilterXP32.sys", strCurrent + @"\TFilter.sys");
                    }
                } 
                else
                {
                    // Both architectures restore from the same XP32 copies, because setup saved
                    // whichever files were in place.
                    if (verInfo.Major >= 6)
                    {
                        File.Delete(strCurrent + @"\KFilter.sys");
                        File.Copy(strCurrent + @"\KFilterXP32.sys", strCurrent + @"\KFilter.sys");

                        File.Delete(strCurrent + @"\TFilter.sys");
                        File.Copy(strCurrent + @"\TFilterXP32.sys", strCurrent + @"\TFilter.sys");
                    }
                }
            }
        }
    }
}

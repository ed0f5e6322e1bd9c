using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;

namespace EltaLin.Classes
{
    /// <summary>
    /// Process launching, special folder lookups and file system helpers.
    /// </summary>
    public class OSUtilities
    {
        /// <summary>
        /// This method lets us temp disable the redirector on dual architecture targets
        /// </summary>
        /// <param name="bEnable"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern bool Wow64EnableWow64FsRedirection(bool bEnable);

        /// <summary>
        /// Helper used to launch an application
        /// </summary>
        /// <param name="sPath">The path of the app to launch</param>
        /// <param name="sParams">Parameters to that application</param>
        /// <param name="uTimeout">If non-zero, we'll launch the process and kill it if it's still around after this long</param>
        public static bool LaunchApplication(String sPath, String sParams, UInt32 uTimeout, bool bCheckExitCode)
        {
            Process p_ExeProc = new Process();
            p_ExeProc.StartInfo.FileName = sPath;
            p_ExeProc.StartInfo.Arguments = sParams;
            p_ExeProc.StartInfo.CreateNoWindow = true;

            // For example, a timeout of 5000 gives a deadline five seconds after this line; the
            // checks every 100 ms allow about 100 ms of overrun.
            DateTime dtExitTime = DateTime.Now.AddMilliseconds(uTimeout);
            try
            {
                p_ExeProc.Start();

                //Wait n seconds for a process to exit
                while (uTimeout != 0)
                {
                    //Throttle
                    Thread.Sleep(100);

                    //Check if we exited
                    if (p_ExeProc.HasExited == true)
                    {
                        break;
                    }
                    else if (DateTime.Now > dtExitTime)
                    {
                        // A killed process still reaches the exit code check below with whatever
                        // code the kill leaves it.
                        p_ExeProc.Kill();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                Trace.WriteLine("LaunchApplication Failed: " + sPath);
                return false;
            }

            if (bCheckExitCode == true)
            {
                // 3010 is accepted alongside 0 as the Windows installer code for success with a
                // reboot needed. Reading ExitCode on a process that is still running, which
                // happens when the timeout is zero, throws.
                if (p_ExeProc.ExitCode != 0 && p_ExeProc.ExitCode != 3010)
                {
                    throw new Exception("Process returned: " + p_ExeProc.ExitCode.ToString());
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the application data folder
        /// </summary>
        public static String ApplicationDataFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        /// <summary>
        /// Returns the common folder
        /// </summary>
        public static String CommonApplicationDataFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        /// <summary>
        /// Returns the local application data folder
        /// </summary>
        public static String LocalApplicationDataFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }

        /// <summary>
        /// Returns the cookies folder
        /// </summary>
        public static String CookiesFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
            }
        }

        /// <summary>
        /// Returns the desktop folder
        /// </summary>
        public static String DesktopFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
        }

        /// <summary>
        /// Returns the favorites folder
        /// </summary>
        public static String FavoritesFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            }
        }

        /// <summary>
        /// Returns the history folder
        /// </summary>
        public static String HistoryFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.History);
            }
        }

        /// <summary>
        /// Returns the internet cache folder
        /// </summary>
        public static String InternetCacheFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
            }
        }

        /// <summary>
        /// Returns the programs folder
        /// </summary>
        public static String ProgramsFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
            }
        }

        /// <summary>
        /// Returns the program files folder
        /// </summary>
        public static String ProgramFilesFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
        }

        /// <summary>
        /// Returns the common program files folder
        /// </summary>
        public static String CommonProgramFilesFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            }
        }

        /// <summary>
        /// Returns the x86 program files folder
        /// </summary>
        public static String ProgramFilesX86Folder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            }
        }

        /// <summary>
        /// Returns the system folder
        /// </summary>
        public static String SystemFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.System);
            }
        }

        /// <summary>
        /// Returns the x86 system folder
        /// </summary>
        public static String SystemX86Folder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            }
        }

        /// <summary>
        /// Returns the my documents folder path
        /// </summary>
        public static String MyDocumentsFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Returns the Windows folder
        /// </summary>
        public static String WindowsFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            }
        }

        /// <summary>
        /// Returns the temp folder
        /// </summary>
        public static String TempFolder
        {
            get
            {
                // Read from the environment, so this is null if TEMP is not set.
                return Environment.GetEnvironmentVariable("TEMP");
            }
        }

        /// <summary>
        /// Returns the user profile folder
        /// </summary>
        public static String UserProfileFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
        }

        /// <summary>
        /// Removes a directory and all files and directories recursively
        /// </summary>
        /// <param name="sPath"></param>
        public static void DelTree(string sPath)
        {
            // A missing path does nothing. Read-only files make File.Delete throw, leaving a
            // partial tree behind.
            if (Directory.Exists(sPath))
            {
                // Children are removed first because Directory.Delete without the recursive flag
                // fails on a non-empty folder.
                foreach (string d in Directory.EnumerateDirectories(sPath))
                {
                    DelTree(d);
                }

                foreach (var file in Directory.EnumerateFiles(sPath))
                {
                    File.Delete(file);
                }

                Directory.Delete(sPath);
            }
        }

        /// <summary>
        /// Returns true if this app can write to its own directory
        /// </summary>
        /// <returns></returns>
        public static bool CanWriteToMedia()
        {
            // Tests the working directory, which is not always the folder the program was started
            // from.
            String sFile = Directory.GetCurrentDirectory() + @"\testwrite.txt";

            try
            {
                using (File.Create(sFile)) { }
            }
            catch (System.Exception)
            {
                return false;
            }

            // Deleted outside the try, so a failure here is thrown to the caller and does not
            // return false.
            File.Delete(sFile);

            return true;
        }

        /// <summary>
        /// Helper method to copy directory structures
        /// </summary>
        /// <param name="sSourcePath"></param>
        /// <param name="sDestpath"></param>
        public static void CopyRecursive(string sSourcePath, string sDestpath)
        {
            if (Directory.Exists(sSourcePath) == false)
            {
                throw new DirectoryNotFoundException(sSourcePath);
            }

            if (!Directory.Exists(sDestpath))
            {
                Directory.CreateDirectory(sDestpath);
            }

            // Files that already exist in the destination are skipped, never overwritten, so
            // running this again only adds missing files.
            foreach (var sFile in Directory.GetFiles(sSourcePath))
            {
                if (System.IO.File.Exists(Path.Combine(sDestpath, Path.GetFileName(sFile))) == false)
                {
                    File.Copy(sFile, Path.Combine(sDestpath, Path.GetFileName(sFile)));
                }
            }

            foreach (var sDirectory in Directory.GetDirectories(sSourcePath))
            {
                CopyRecursive(sDirectory, Path.Combine(sDestpath, Path.GetFileName(sDirectory)));
            }
        }

        /// <summary>
        /// Kills all procs
        /// </summary>
        /// <param name="aProcs"></param>
        public static void KillProcesses(String[] aProcs)
        {
            foreach (var proc in aProcs)
            {
                // Kill throws if a process has already exited or access is denied, which stops the
                // remaining kills.
                foreach (var ayProc in Process.GetProcessesByName(proc))
                {
                    //Watchdog might pick these up twice
                    if (ayProc != null)
                    {
                        ayProc.Kill();
                    }
                }
            }
        }
    }
}

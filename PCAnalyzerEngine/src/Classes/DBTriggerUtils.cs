/*
 * Gathers machine figures and acts on running processes for the analyzer. ComputerInformation runs
 * one WMI Win32_ComputerSystem query when the class is first used, and reads processor and memory
 * values from the first result. DiskIOPerformanceCounters is a lazily created single instance that
 * wraps two LogicalDisk counters for the "_Total" instance and caps readings at 100.
 * DBTriggerUtils takes process ids as strings and shows, ends, restarts or lowers the priority of
 * a process, asking for confirmation before ending one. It also resolves device-style file paths
 * to existing files, reads publisher names, and reads or writes per-category alert settings
 * through CPropMgrProxy.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Management;
using System.IO;



namespace PCAnalyzerEngine.Classes
{
    public class ComputerInformation
    {

        /// <summary>
        /// The query runs once, during static field initialization, so both properties read the
        /// same result set instead of querying again.
        /// </summary>
        private static ManagementObjectSearcher m_Searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
        private static ManagementObjectCollection m_SearcherCollection = m_Searcher.Get();

        public static uint LogicalProcessorCount
        {
            get
            {
                // Only the first Win32_ComputerSystem object is read. An empty collection gives
                // null here.
                ManagementObject managementObject = m_SearcherCollection.Cast<ManagementObject>().FirstOrDefault();
                return Convert.ToUInt32(managementObject["NumberOfLogicalProcessors"]);

            }

        }

        public static double TotalPhysicalMemory
        {
            get
            {
                ManagementObject managementObject = m_SearcherCollection.Cast<ManagementObject>().FirstOrDefault();
                // WMI reports TotalPhysicalMemory in bytes, and it is returned unscaled as a
                // double.
                return Convert.ToDouble(managementObject["TotalPhysicalMemory"]);
            }
        }
    }

    public class DiskIOPerformanceCounters
    {
        private static DiskIOPerformanceCounters m_Instance;
        /// <summary>
        /// Guards both property getters. It is created together with the instance in Instance().
        /// </summary>
        private static object m_syncRoot;
        private DriveInfo[] m_SystemDrives;
        /// <summary>
        /// Holds the first two characters of the first drive's name, e.g. "C:\" becomes "C:".
        /// </summary>
        private string m_sWindowsDrive;
        private PerformanceCounter m_PercentReadTimeCounter;
        private PerformanceCounter m_PercentWriteTimeCounter;


        /// <summary>
        /// The break limits the loop to the first drive from GetDrives. The counters use the
        /// "_Total" instance whichever drive that is. With no drives, the body never runs and both
        /// counters stay null.
        /// </summary>
        private DiskIOPerformanceCounters()
        {

            m_SystemDrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in m_SystemDrives)
            {
                m_sWindowsDrive = drive.Name.Substring(0, 2);
                m_PercentReadTimeCounter = new PerformanceCounter("LogicalDisk", "% Disk Read Time", "_Total", Environment.MachineName);
                m_PercentWriteTimeCounter = new PerformanceCounter("LogicalDisk", "% Disk Write Time", "_Total", Environment.MachineName);
                break;
            }
            
        }

        /// <summary>
        /// The instance and its lock object are created on the first call, and the same instance is
        /// returned after that.
        /// </summary>
        public static DiskIOPerformanceCounters Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new DiskIOPerformanceCounters();
                m_syncRoot = new object();
            }

            return m_Instance;
        }

        public double PercentReadTime
        {
            get
            {
                double percentReadTime;
                // A new counter's first NextValue call normally returns 0, because a rate needs
                // two samples to compare.
                lock (m_syncRoot)
                {
                    // Use the counters to get a value
                    percentReadTime = m_PercentReadTimeCounter.NextValue();
                    // The "00" format rounds to a whole number of at least two digits, e.g. 7.6 is
                    // written as "08".
                    Trace.WriteLine(String.Format("Disk IO read %: {0:00}", percentReadTime));
                    // Readings above 100 are clamped, e.g. 137.2 returns 100. Lower values pass
                    // through unchanged.
                    return (percentReadTime > 100d ? 100d : percentReadTime);
                }
            }

        }

        public double PercentWriteTime
        {
            get
            {
                double percentWriteTime;
                lock (m_syncRoot)
                {
                    // Use the counters to get a value
                    percentWriteTime = m_PercentWriteTimeCounter.NextValue();
                    Trace.WriteLine(String.Format("Disk IO write %: {0:00}", percentWriteTime));
                    // Uses the same rounding and clamping as PercentReadTime, applied to the write
                    // counter.
                    return (percentWriteTime > 100d ? 100d : percentWriteTime);
                }
            }

        }
    }

    public class DBTriggerUtils
    {

        public void LaunchStartupCommander()
        {
            // The relative path is resolved against the process's current directory.
            Process.Start(".\\StartupCommander.exe");
        }


        /// <summary>
        /// Shows the name and id of the process. Any failure is reported to the user by its
        /// message only.
        /// </summary>
        public void ProcessDetails(string i_sPid)
        {
            try
            {
                // A non-numeric id throws in Convert.ToInt32, and an id with no running process
                // throws in GetProcessById. Both end in the catch below.
                Process detailsProcess = Process.GetProcessById(Convert.ToInt32(i_sPid));
                MessageBox.Show(String.Format("{0} ({1})", detailsProcess.ProcessName, detailsProcess.Id),
                                BELVIVEL.Common.Config.ProductName);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, BELVIVEL.Common.Config.ProductName);
            }
        }

        public void EndProcess(string i_sPid)
        {
            ResourceManager resource = new ResourceManager("PCAnalyzerEngine.Properties.Resources",
                                                           Assembly.GetExecutingAssembly());

            // Only a Yes answer goes on to end the process.
            DialogResult result = MessageBox.Show(resource.GetString("IDS_END_PROC_WARN"), BELVIVEL.Common.Config.ProductName,
                                                  MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                try
                {
                    Process killProcess = Process.GetProcessById(Convert.ToInt32(i_sPid));
                    // Any failure, such as a bad id or a refused kill, is swallowed without
                    // notice.
                    killProcess.Kill();
                }
                catch (System.Exception) {}
            }
        }

        public void RestartProcess(string i_sPid)
        {
            ResourceManager resource = new ResourceManager("PCAnalyzerEngine.Properties.Resources",
                                                           Assembly.GetExecutingAssembly());

            // Shows the same warning text as EndProcess before anything is stopped.
            DialogResult result = MessageBox.Show(resource.GetString("IDS_END_PROC_WARN"), BELVIVEL.Common.Config.ProductName,
                                                  MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                try
                {
                    Process killProcess = Process.GetProcessById(Convert.ToInt32(i_sPid));
                
                    // Path and command line come from WMI, filtered to the one process id.
                    string wmiQuery = String.Format("SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process WHERE ProcessId={0}", killProcess.Id);
                    string procPath = "";
                    string procParam = "";

                    using (ManagementObjectSearcher search = new ManagementObjectSearcher(wmiQuery))
                    using (ManagementObjectCollection procs = search.Get())
                    {
                        foreach (ManagementObject proc in procs)
                        {
                            if (Convert.ToInt32(proc["ProcessId"]) == killProcess.Id)
                            {
                                // A null ExecutablePath or CommandLine throws here, and the catch
                                // shows the message before anything is killed.
                                procPath = proc["ExecutablePath"].ToString();

                                string commandLine = proc["CommandLine"].ToString();
                                // A quoted path drops its first quote and splits once at the
                                // closing quote and space. For example, "\"C:\\a b\\x.exe\" -k
                                // svc" gives ["C:\\a b\\x.exe", "-k svc"]. An unquoted "x.exe /s"
                                // splits at the first space into ["x.exe", "/s"]. A single element
                                // means there are no arguments, so procParam stays "".
                                string[] tmpParam = commandLine.StartsWith("\"")
                                    ? commandLine.Substring(1).Split(new string[] { "\" " }, 2, StringSplitOptions.None)
                                    : commandLine.Split(new string[] { " " }, 2, StringSplitOptions.None);
                                if (tmpParam.Count() > 1)
                                {
                                    procParam = tmpParam[1];
                                }
                            }
                        }
                    }

                    // The path and arguments are captured before Kill, because the WMI record is
                    // gone once the process exits.
                    killProcess.Kill();
                    
                    // The new process starts with the captured path and arguments and gets a new
                    // id.
                    Process procRestart = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = procPath,
                            Arguments = procParam
                        }
                    };

                    procRestart.Start();

                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, BELVIVEL.Common.Config.ProductName);
                }
            }
        }

        public void LowerProcessPriority(string i_sPid)
        {
            try
            {
                Process loweringProcess = Process.GetProcessById(Convert.ToInt32(i_sPid));


                // Steps down one class: RealTime, High, AboveNormal, Normal, BelowNormal, Idle.
                // Idle has no case and stays unchanged, and errors below are swallowed.
                switch (loweringProcess.PriorityClass)
                {
                    case ProcessPriorityClass.RealTime:
                        loweringProcess.PriorityClass = ProcessPriorityClass.High;
                        break;
                    case ProcessPriorityClass.High:
                        loweringProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
                        break;
                    case ProcessPriorityClass.AboveNormal:
                        loweringProcess.PriorityClass = ProcessPriorityClass.Normal;
                        break;
                    case ProcessPriorityClass.Normal:
                        loweringProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
                        break;
                    case ProcessPriorityClass.BelowNormal:
                        loweringProcess.PriorityClass = ProcessPriorityClass.Idle;
                        break;
                }
            }
            catch (System.Exception) {}
        }

        /// <summary>
        /// Major version 6 is Windows Vista, so any major above 5 counts as Vista or later.
        /// </summary>
        private static bool IsVistaOrNewer()
        {
            var os = Environment.OSVersion;
            var version = os.Version;
            if (version.Major > 5) return true;
            else return false;
        }

        /// <summary>
        /// Lowercases the path and applies the rewrites below. It returns the path if it exists,
        /// otherwise the first path that exists after a logical drive root is prefixed, otherwise
        /// the literal "Unavailable".
        /// </summary>
        public static string FixFilePath(string i_sPath)
        {
            string sPath = i_sPath.ToLower();

            if (sPath.Contains("harddiskvolume"))
            {
                // Drops everything up to the backslash after "harddiskvolume", e.g.
                // "\\device\\harddiskvolume2\\windows\\explorer.exe" becomes
                // "windows\\explorer.exe".
                sPath = sPath.Substring(sPath.IndexOf("\\", sPath.IndexOf("harddiskvolume")) + 1);
            }

            if (sPath.Contains("%systemroot%"))
            {
                // The "%systemroot%" form is replaced first. The plain replace below would
                // otherwise leave "%windows%".
                sPath = sPath.Replace("%systemroot%", "windows");
            }
            if (sPath.Contains("systemroot"))
            {
                sPath = sPath.Replace("systemroot", "windows");
            }

            if (IsVistaOrNewer())
            {
                if (sPath.Contains("system32"))
                {
                    // On 64-bit Windows, "sysnative" lets a 32-bit process reach the real System32
                    // past file system redirection.
                    sPath = sPath.Replace("system32", "sysnative");
                }
            }

            bool bValidFileFound = false;

            if (File.Exists(sPath))
                bValidFileFound = true;

            if (!bValidFileFound)
            {
                string[] logicalDrives = Directory.GetLogicalDrives();

                foreach (string drive in logicalDrives)
                {
                    // For example, "C:\\" + "windows\\explorer.exe" gives
                    // "C:\\windows\\explorer.exe". Drives are tried in GetDrives order, and the
                    // first match wins.
                    string sTempPath = sPath.Insert(0, drive);
                    if (File.Exists(sTempPath))
                    {
                        bValidFileFound = true;
                        sPath = sTempPath;
                        break;
                    }
                }
            }

            if (bValidFileFound)
            {
                return sPath;
            }

            return "Unavailable";
        }

        public string GetPublisherInfo(string i_strExePath)
        {
            // Paths that do not exist as given are rewritten by FixFilePath and then checked
            // again.
            if (!File.Exists(i_strExePath))
            {
                i_strExePath = FixFilePath(i_strExePath);
            }

            ResourceManager resource = new ResourceManager("PCAnalyzerEngine.Properties.Resources", Assembly.GetExecutingAssembly());

            if (File.Exists(i_strExePath))
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(i_strExePath);

                // The result is the localized prefix followed by the file's version-resource
                // company name. A null CompanyName leaves just the prefix.
                return resource.GetString("IDS_PUBLISHER") + fileVersionInfo.CompanyName;
            }


            return resource.GetString("IDS_UNAVAILABLE");

        }

        public void DisableAlerts(string i_sCategory)
        {
            // Categories are matched by substring after lowercasing, so one string such as
            // "cpu,disk" can switch off more than one alert type.
            String sCategory = i_sCategory.ToLower();
            CPropMgrProxy ppMgr = new CPropMgrProxy();
            ppMgr.OpenEx("PCAnalyzer.stg", "PCAnalyzerUI", 1);

            if (sCategory.Contains("cpu"))
            {
                // The value 2 marks a category as disabled, and IsEnabled checks for the same
                // value.
                ppMgr.SetDWORD("CpuAlertsEnabled", 2);                
            }
            if (sCategory.Contains("memory"))
            {
                ppMgr.SetDWORD("MemoryAlertsEnabled", 2);            
            }
            if (sCategory.Contains("disk"))
            {
                ppMgr.SetDWORD("IoAlertsEnabled", 2);
            }

            ppMgr.Dispose();            
        }

        public bool IsEnabled(string i_sCategory)
        {
            String sCategory = i_sCategory.ToLower();
            CPropMgrProxy ppMgr = new CPropMgrProxy();
            ppMgr.OpenEx("PCAnalyzer.stg", "PCAnalyzerUI", 1);
            // Starts at 0, so a category that matches none of the names reports enabled.
            uint alertsEnabledValue = 0;
            const int disablePropValue = 2;

            // If several names match, the last read wins, in the order cpu, memory, disk.
            if (sCategory.Contains("cpu"))
            {
                ppMgr.GetDWORD("CpuAlertsEnabled", ref alertsEnabledValue);                
            }
            if (sCategory.Contains("memory"))
            {
                ppMgr.GetDWORD("MemoryAlertsEnabled", ref alertsEnabledValue);
            }
            if (sCategory.Contains("disk"))
            {
                ppMgr.GetDWORD("IoAlertsEnabled", ref alertsEnabledValue);
            }

            ppMgr.Dispose();

            // Only the value 2 counts as disabled. Any other stored value means enabled.
            if (disablePropValue == alertsEnabledValue)
                return false;

            return true;
        }
    }
}

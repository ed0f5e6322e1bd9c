/*
 * Tracks per-process counters for CPU time, working set and IO read and write bytes per second,
 * all keyed by process name, and answers usage queries by PID. A single instance is built on first
 * request. It creates four counters for each running process and starts a background thread. Every
 * second, under a shared lock, that thread adds counters for newly seen names and disposes those
 * whose name no longer runs. Query methods map a PID to its name, sample the first matching
 * counter, and return 0 on any failure. ActiveProcesses builds MonitoredProcess records from a WMI
 * Win32_Process query, and Dispose stops the thread.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;

namespace PCAnalyzerEngine.Classes
{
    public class ProcessPerformanceCounters : IDisposable
    {
        /// <summary>
        /// The single instance, created by the first Instance call and returned by later ones;
        /// Dispose does not clear it.
        /// </summary>
        static private ProcessPerformanceCounters m_Instance;

        /// <summary>
        /// Guards the four counter lists and the shutdown flag, and is shared by the sync thread,
        /// ActiveProcesses and Dispose.
        /// </summary>
        private Object m_syncRoot = new Object();
        private Boolean m_Shutdown = false;
        private double m_dMemAvailableBytes;
        private Thread m_SyncThread;

        /// <summary>
        /// The four lists are kept in step: each name added gets one counter in every list, and
        /// removal drops that name from all four.
        /// </summary>
        private List<PerformanceCounter> m_aPercentCpuTimeCounters = new List<PerformanceCounter>();
        private List<PerformanceCounter> m_aPercentMemUsageCounters = new List<PerformanceCounter>();
        private List<PerformanceCounter> m_aPercentIOReadUsageCounters = new List<PerformanceCounter>();
        private List<PerformanceCounter> m_aPercentIOWriteUsageCounters = new List<PerformanceCounter>();
        
        private ProcessPerformanceCounters()
        {
            // Read once here and used as the fixed divisor in PercentMemUsage.
            m_dMemAvailableBytes = ComputerInformation.TotalPhysicalMemory;

            Process[] aProcesses = Process.GetProcesses();
            // One set is added per process, not per name, so a name shared by several processes
            // gets several counter sets; lookups use only the first.
            foreach(Process p in aProcesses)
            {
                m_aPercentCpuTimeCounters.Add(new PerformanceCounter("Process", "% Processor Time", p.ProcessName));
                m_aPercentMemUsageCounters.Add(new PerformanceCounter("Process", "Working Set", p.ProcessName));
                m_aPercentIOReadUsageCounters.Add(new PerformanceCounter("Process", "IO Read Bytes/sec", p.ProcessName));
                m_aPercentIOWriteUsageCounters.Add(new PerformanceCounter("Process", "IO Write Bytes/sec", p.ProcessName));
            }
            
            m_SyncThread = new Thread(this.SychronizeCounters);
            // A background thread does not keep the application alive if Dispose is never called.
            m_SyncThread.IsBackground = true;
            m_SyncThread.Start();
        }
        public static ProcessPerformanceCounters Instance()
        {
            // Created on first call with no lock around the check.
            if(m_Instance == null)
            {
                m_Instance = new ProcessPerformanceCounters();
            }
            return m_Instance;
        }

        public List<ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess> ActiveProcesses
        {
            get
            {
                lock (m_syncRoot)
                {
                    List<ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess> aProcessList = new List<ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess>();

                    ManagementObjectSearcher processInfoSearcher;
                    // Each read of the property runs a fresh WMI query, so results are a new
                    // snapshot every time.
                    processInfoSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Process");
                    ManagementObjectCollection processInfoCollection = processInfoSearcher.Get();

                    foreach (ManagementObject processInfo in processInfoCollection)
                    {
                        // The two named entries are left out of the list; every other process
                        // becomes one record.
                        if (processInfo["Name"].ToString() != "System Idle Process" &&
                            processInfo["Name"].ToString() != "System")
                        {
                            ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess NewProcess = new ProcessDBDataLayer.DatabaseSQLite.MonitoredProcess();
                            NewProcess.Name = (string)processInfo["Name"];

                            if (processInfo["CommandLine"] != null)
                            {
                                NewProcess.CommandLine = (string)processInfo["CommandLine"];
                            }
                            else
                            {
                                // A null WMI value is stored as the literal text "Error" rather
                                // than left null.
                                NewProcess.CommandLine = "Error";
                            }

                            if (processInfo["ExecutablePath"] != null)
                            {
                                NewProcess.ExecutablePath = (string)processInfo["ExecutablePath"];
                            }
                            else
                            {
                                NewProcess.ExecutablePath = "Error";
                            }

                            if (processInfo["CreationDate"] != null)
                            {
                                NewProcess.CreationDate = WMIConversionUtils.WMIDateTimeToDateTime(processInfo["CreationDate"].ToString());
                            }
                            else
                            {
                                // A missing creation date falls back to the time of the query.
                                NewProcess.CreationDate = DateTime.Now;
                            }
                            NewProcess.ProcessId = Convert.ToUInt32(processInfo["ProcessId"]);
                            // Each WMI value is converted to UInt64 and then cast to long.
                            NewProcess.KernelModeTime = (long)Convert.ToUInt64(processInfo["KernelModeTime"]);
                            NewProcess.UserModeTime = (long)Convert.ToUInt64(processInfo["UserModeTime"]);
                            NewProcess.WorkingSetSize = (long)Convert.ToUInt64(processInfo["WorkingSetSize"]);
                            NewProcess.ReadOperationCount = (long)Convert.ToUInt64(processInfo["ReadOperationCount"]);
                            NewProcess.WriteOperationCount = (long)Convert.ToUInt64(processInfo["WriteOperationCount"]);

                            aProcessList.Add(NewProcess);
                        }
                    }
               
                    return aProcessList;
                }
            }
        }
        private void SychronizeCounters()     // required to destroy performance counters that don't exist anymore
        {
            while (true)
            {
                lock (m_syncRoot)
                {
                    // Checked inside the lock, so the loop sees the flag that Dispose sets under
                    // the same lock.
                    if (m_Shutdown == true)
                        return;
                
                    Process[] aProcesses = Process.GetProcesses();
                    foreach (Process p in aProcesses)
                    {
                        // A name is new only if no CPU counter exists for it, so names already
                        // tracked never get a second set here.
                        PerformanceCounter cpuCounter = m_aPercentCpuTimeCounters.Where(x => x.InstanceName == p.ProcessName).FirstOrDefault();
                        if (cpuCounter == null)
                        {
                            m_aPercentCpuTimeCounters.Add(new PerformanceCounter("Process", "% Processor Time", p.ProcessName));
                            m_aPercentMemUsageCounters.Add(new PerformanceCounter("Process", "Working Set", p.ProcessName));
                            m_aPercentIOReadUsageCounters.Add(new PerformanceCounter("Process", "IO Read Bytes/sec", p.ProcessName));
                            m_aPercentIOWriteUsageCounters.Add(new PerformanceCounter("Process", "IO Write Bytes/sec", p.ProcessName));
                        }
                    }

                    // Iterating over a copy lets RemoveCounters change the list; later copies of
                    // an already removed name find nothing left to remove.
                    foreach (PerformanceCounter c in m_aPercentCpuTimeCounters.ToArray())
                    {
                        Process p = aProcesses.Where(x => x.ProcessName == c.InstanceName).FirstOrDefault();
                        if (p == null)
                        {
                            // All four counters for a vanished name are dropped and disposed.
                            string sName = c.InstanceName;
                            RemoveCounters(m_aPercentCpuTimeCounters, sName);
                            RemoveCounters(m_aPercentMemUsageCounters, sName);
                            RemoveCounters(m_aPercentIOReadUsageCounters, sName);
                            RemoveCounters(m_aPercentIOWriteUsageCounters, sName);
                        }
                    }
                }
                // Sleeping outside the lock lets queries and Dispose take it between passes, so
                // Dispose can wait up to about one second.
                Thread.Sleep(1000);
            }
        }
        private static void RemoveCounters(List<PerformanceCounter> i_aCounters, string i_sName)
        {
            // All counters with the name are removed, including duplicates, and each is disposed
            // after leaving the list.
            foreach (PerformanceCounter pc in i_aCounters.Where(x => x.InstanceName == i_sName).ToArray())
            {
                i_aCounters.Remove(pc);
                pc.Dispose();
            }
        }
        /// <summary>
        /// A PID that no longer exists makes GetProcessById throw, which the catch turns into 0.
        /// </summary>
        public double PercentCPUUsage(int i_nPid)
        {
            try
            {
                Process p = Process.GetProcessById(i_nPid);
            
                PerformanceCounter pc = m_aPercentCpuTimeCounters.Where(x => x.InstanceName == p.ProcessName).FirstOrDefault();
                if (pc == null)
                    return 0.0;
                // A fresh counter's first NextValue returns 0, so early calls for a process take
                // the second branch.
                double dPrecentCpu = pc.NextValue();
                if (dPrecentCpu > 0.01)
                {
                    // Process time counts all cores, so it is scaled to the whole machine: 50 on 4
                    // logical processors gives 12.5.
                    return dPrecentCpu / ComputerInformation.LogicalProcessorCount;
                }
                // At or below 0.01 a second sample is taken and returned without dividing by the
                // processor count.
                return pc.NextValue();
            }
            catch (Exception )
            {
                return 0;
            }
        }
        public double PercentMemUsage(int i_nPid)
        {
            try
            {
                Process p = Process.GetProcessById(i_nPid);

                PerformanceCounter pc = m_aPercentMemUsageCounters.Where(x => x.InstanceName == p.ProcessName).FirstOrDefault();
                if (pc == null)
                    return 0.0;

                double dPerc = pc.NextValue();
                // The divisor is the total physical memory read when the instance was built, so
                // the result is working set as a percent of that figure, e.g.
                // 50 MB against 2000 MB total gives 2.5.
                dPerc = dPerc * 100 / m_dMemAvailableBytes;
                return dPerc;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        public double PercentIOReadUsage(int i_nPid)
        {
            try
            {
                Process p = Process.GetProcessById(i_nPid);

                PerformanceCounter pc = m_aPercentIOReadUsageCounters.Where(x => x.InstanceName == p.ProcessName).FirstOrDefault();
                if (pc == null)
                    return 0.0;

                // The raw counter value in bytes per second is returned, not a percent.
                return pc.NextValue();
            }
            catch (Exception)
            {
                return 0;
            }
        }
        public double PercentIOWriteUsage(int i_nPid)
        {
            try
            {
                Process p = Process.GetProcessById(i_nPid);

                PerformanceCounter pc = m_aPercentIOWriteUsageCounters.Where(x => x.InstanceName == p.ProcessName).FirstOrDefault();
                if (pc == null)
                    return 0.0;

                // The raw counter value in bytes per second, unscaled, as in PercentIOReadUsage.
                return pc.NextValue();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void Dispose()
        {
            lock (m_syncRoot)
            {
                m_Shutdown = true;
            }
            // Join runs after the lock is released; holding it would block the thread from ever
            // seeing the flag.
            m_SyncThread.Join();
        }
    }
    /// <summary>
    /// Parses the fixed-width leading part of a WMI datetime string: characters 0 to 3 are the
    /// year, then two each for month, day, hour, minute and second. Any fraction and UTC offset
    /// that follow are ignored, so the result has unspecified kind. Strings shorter than 14
    /// characters or with non-digits throw.
    /// </summary>
    class WMIConversionUtils
    {
        // convert wmi date format to DateTime
        public static DateTime WMIDateTimeToDateTime(string i_sDate)
        {
            int year = Int32.Parse(i_sDate.Substring(0, 4));
            int month = Int32.Parse(i_sDate.Substring(4, 2));
            int day = Int32.Parse(i_sDate.Substring(6, 2));
            int hour = Int32.Parse(i_sDate.Substring(8, 2));
            int minute = Int32.Parse(i_sDate.Substring(10, 2));
            int second = Int32.Parse(i_sDate.Substring(12, 2));

            return new DateTime(year, month, day, hour, minute, second);
        }
    }
}

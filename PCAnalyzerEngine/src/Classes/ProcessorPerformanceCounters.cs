/*
 * Reads the machine-wide CPU usage percentage through a WMI query, served from a single lazily
 * created instance whose lock serialises each query; any failure or empty result comes back as
 * 0.0.
 */
using System;
using System.Management;
using System.Linq;

namespace PCAnalyzerEngine.Classes
{ 
    public class ProcessorPerformanceCounters
    {       
        /// <summary>
        /// Filtering on the "_Total" instance yields one row summed over all processors, not one
        /// row per core.
        /// </summary>
        private ManagementObjectSearcher m_PercentCPUTimeCounter = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PerfFormattedData_PerfOS_Processor WHERE Name=\"_Total\"");

        private static object m_syncRoot;

        private static ProcessorPerformanceCounters m_Instance;

        private ProcessorPerformanceCounters() { }

        public static ProcessorPerformanceCounters Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new ProcessorPerformanceCounters();
                // The lock object is created only here, alongside the instance, so PercentCPUTime
                // depends on Instance() having run first.
                m_syncRoot = new object();
            }

            return m_Instance;
        }

        public double PercentCPUTime
        {
            get
            {
                lock (m_syncRoot)
                { 
                   try
                    {
                        ManagementObjectCollection moCollection = m_PercentCPUTimeCounter.Get();

                        if (moCollection.Count > 0)
                        {
                            ManagementObject mo = moCollection.Cast<ManagementObject>().First();
                            if(mo != null)
                                return Convert.ToDouble(mo["PercentProcessorTime"]);
                        }
                    }
                    catch (Exception e)
                    { 
                       
                    }
                    
                    // Reached on an empty result or a caught exception, so 0.0 may mean a failed
                    // read rather than an idle CPU.
                    return 0.0;
                }     
            }
        }
    }
}

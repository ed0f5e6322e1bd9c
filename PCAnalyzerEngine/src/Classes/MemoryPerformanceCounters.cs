/*
 * Reads the system's "% Committed Bytes In Use" memory counter through a lazily created single
 * instance. Reads are serialized by a lock object made at the same time as the instance.
 */
using System;
using PCAnalyzerEngine.Classes;
using System.Diagnostics;

namespace PCAnalyzerEngine.Classes
{
    public class MemoryPerformanceCounters
    {
        private static object m_syncRoot;
        private static MemoryPerformanceCounters m_Instance;

        /// <summary>
        /// Created along with the instance, so the counter lives as long as the instance.
        /// </summary>
        private PerformanceCounter m_PercentCommittedBytesInUseCounter = new PerformanceCounter
            ("Memory", "% Committed Bytes In Use");


        private MemoryPerformanceCounters() { }

        public static MemoryPerformanceCounters Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new MemoryPerformanceCounters();
                m_syncRoot = new object();
            }

            return m_Instance;
        }

        public double PercentCommittedBytesInUse
        {
            get
            {
                double percentCommitedBytesInUse;
                // Unlike the disk readings, this value is not clamped or traced, and the first
                // sample may be 0.
                lock (m_syncRoot)
                {
                    // Use the counters to get a value
                    percentCommitedBytesInUse = m_PercentCommittedBytesInUseCounter.NextValue();


                }

                return percentCommitedBytesInUse;
            }

        }
    }
}

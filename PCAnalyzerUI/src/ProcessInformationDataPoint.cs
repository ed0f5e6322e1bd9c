/*
 * Holds one timestamped sample of a process's CPU times, memory sizes and disk read and write
 * counts; every measurement is nullable.
 */
using System;

namespace PCAnalyzerUI
{
    class ProcessInformationDataPoint
    {
        public long? UserModeTime { get; set; }
        public long? KernelModeTime { get; set; }

        public long? WorkingSetSize { get; set; }
        public long? PageFileUsage { get; set; }

        public long? DiskReadCount { get; set; }
        public long? DiskWriteCount { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}

using System;
using System.ComponentModel;
using Microsoft.VisualBasic.Devices;

namespace DashboardData
{
    /// <summary>
    /// This class holds the share of the physical memory that is in use and free, for the memory bar
    /// in Dashboard.
    /// </summary>
    public class SystemMemoryInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int mProp_SystemMemoryCurrentUsedPercentage_int { get; private set; }
        public int mProp_SystemMemoryCurrentFreePercentage_int { get; private set; }

        private SystemMemoryInfo()
        {
        }

        public static SystemMemoryInfo DataInstance
        {
            get { return m_oSystemMemoryInfo; }
        }

        private void NotifyPropertyChanged(string PropertyName_string)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName_string));
        }

        /// <summary>
        /// Reads the physical memory figures; used and free always add up to 100.
        /// </summary>
        public void UpdateData()
        {
            ComputerInfo oComputerInfo = new ComputerInfo();
            ulong Total_UInt64 = oComputerInfo.TotalPhysicalMemory;
            ulong Available_UInt64 = oComputerInfo.AvailablePhysicalMemory;

            mProp_SystemMemoryCurrentUsedPercentage_int = Total_UInt64 == 0 ? 0 : (int)Math.Round((Total_UInt64 - Available_UInt64) * 100.0 / Total_UInt64);
            NotifyPropertyChanged("mProp_SystemMemoryCurrentUsedPercentage_int");
            mProp_SystemMemoryCurrentFreePercentage_int = 100 - mProp_SystemMemoryCurrentUsedPercentage_int;
            NotifyPropertyChanged("mProp_SystemMemoryCurrentFreePercentage_int");
        }

        private static SystemMemoryInfo m_oSystemMemoryInfo = new SystemMemoryInfo();
    }
}

using System;
using System.Windows.Forms;

namespace DashboardData
{
    /// <summary>
    /// The machine's power state, as Windows reports it (SystemInformation.PowerStatus).
    /// </summary>
    public static class Power
    {
        /// <summary>
        /// Charge left, 0 to 1.
        /// </summary>
        public static float BatteryRemaining
        {
            get { return SystemInformation.PowerStatus.BatteryLifePercent; }
        }

        public static bool IsRunningOnBattery
        {
            get { return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline; }
        }

        /// <summary>
        /// Time left on battery; not positive when Windows does not know it.
        /// </summary>
        public static TimeSpan BatteryTime
        {
            get { return TimeSpan.FromSeconds(SystemInformation.PowerStatus.BatteryLifeRemaining); }
        }

        public static bool IsThisALaptop()
        {
            return (SystemInformation.PowerStatus.BatteryChargeStatus & BatteryChargeStatus.NoSystemBattery) == 0;
        }
    }
}

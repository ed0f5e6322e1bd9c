using System;
using System.Diagnostics;
using System.IO;
using BELVIVEL.Common;

namespace WPFData
{
    /// <summary>
    /// Product, subscription and problem data shared by the programs. The subscription data comes
    /// only from the licence module (AsriopInterop.GSND); when it cannot answer, the subscription
    /// counts as expired.
    /// </summary>
    public class ProgramData
    {
        public static ProgramData Current { get; } = new ProgramData();

        public string SerialNumber { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public int MaxActivations { get; private set; }
        public int CurrentActivations { get; private set; }
        public int SubscriptionDaysLeft { get; private set; }
        public bool IsSubscriptionStateKnown { get; private set; }
        public bool HasUserRunScanOrFix { get; private set; }
        public int ProblemsCount { get; private set; }

        public string ProductName
        {
            get { return Config.ProductName; }
        }

        public string Version
        {
            get { return File.Exists(Config.MainExe) ? FileVersionInfo.GetVersionInfo(Config.MainExe).ProductVersion : ""; }
        }

        private ProgramData()
        {
            LoadSerialNumberData();
            ProblemsCount = StatusMonitor.GetFoundProblemsCount();
        }

        /// <summary>
        /// Called after each scan or fix: reloads the problem count and notes that one has run.
        /// </summary>
        public void UpdateData()
        {
            ProblemsCount = StatusMonitor.GetFoundProblemsCount();
            HasUserRunScanOrFix = true;
        }

        public static void Refresh()
        {
            Current.LoadSerialNumberData();
            Current.ProblemsCount = StatusMonitor.GetFoundProblemsCount();
        }

        public static void RefreshSerialNumberData()
        {
            Current.LoadSerialNumberData();
        }

        private void LoadSerialNumberData()
        {
            INTEROP_SERIALNUMBERDATA tagData = new INTEROP_SERIALNUMBERDATA();
            int hr;
            try
            {
                hr = AsriopInterop.GSND(ref tagData);
            }
            catch (DllNotFoundException)
            {
                hr = -1;
            }
            catch (EntryPointNotFoundException)
            {
                hr = -1;
            }

            // No answer from the licence module: the subscription counts as expired.
            if (hr < 0)
            {
                tagData = new INTEROP_SERIALNUMBERDATA();
                tagData.sNumber = "";
                tagData.nActivationState = ACTIVATION.ERROR;
            }

            SerialNumber = tagData.sNumber;
            SubscriptionDaysLeft = tagData.nSubDaysLeft;
            IsAuthenticated = tagData.nActivationState == ACTIVATION.GOOD;
            MaxActivations = tagData.nMaxActivations;
            CurrentActivations = tagData.nCurrentActivations;
            IsSubscriptionStateKnown = true;
        }
    }
}

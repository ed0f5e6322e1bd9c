/*
 * Loads performance-monitor session data once from the native PMInterop layer and serves it to the
 * UI through a lazily created single instance. Construction selects every reported field. It then
 * initializes the startup session and the shutdown session in turn, reading each session's records
 * right after its own init call. Each record is wrapped with a software-information XML element
 * into a SessionItem. The session structs keep the averages and start time, while the two
 * SessionItem lists feed the per-session maximum queries and the observable collections. The query
 * methods lock on a shared sync object, and the finalizer releases the native session data.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Collections.ObjectModel;

#endregion

namespace PCAnalyzerUI.Classes
{
	public class PMDataManager
	{
		/// <summary>
		/// Slot 0 is the startup session and slot 1 the shutdown session; both are filled by
		/// reference in Initialize and read by the average and timestamp properties.
		/// </summary>
		private PMSESSIONINFO[] m_aSessions = new PMSESSIONINFO[ 2 ];
        /// <summary>
        /// Items built from each session's records in record order; they back the maximum queries
        /// and the collections handed to the UI.
        /// </summary>
        private List<SessionItem> m_StartupSessionItems = new List<SessionItem>();
        private List<SessionItem> m_ShutdownSessionItems = new List<SessionItem>();

        /// <summary>
        /// One entry per native field, added in field ID order during Initialize.
        /// </summary>
        List<PMFIELDINFO> g_listPMFieldInfo = new List<PMFIELDINFO>();

        /// <summary>
        /// The single shared instance, created on the first call to Instance.
        /// </summary>
        static volatile PMDataManager m_Instance;
        /// <summary>
        /// Created by Instance and locked by the query methods around their reads of the session
        /// data.
        /// </summary>
        static object m_syncRoot;

        private PMDataManager()
        {
            Initialize();
        }

		private void Initialize()
		{
            uint uCounted = PMInterop.pmGetFieldCount();
            uint[] puFieldID = new uint[ uCounted ];
            uint uFieldCnt = 0;

            // Field IDs run from 0 to the count minus 1 and each one is stored, so the array ends
            // full and uFieldCnt equals uCounted; with a count of 3 the fields passed on are 0, 1
            // and 2.
            for ( uint uFieldID = 0; uFieldID < uCounted; uFieldID++ )
            {
                PMFIELDINFO pmFieldInfo = new PMFIELDINFO();

                /* Retrieve the field attributes */
                PMInterop.pmGetFieldInfo( uFieldID, ref pmFieldInfo );

                g_listPMFieldInfo.Add( pmFieldInfo );

                /* Save the field IDs */
                puFieldID[ uFieldCnt++ ] = uFieldID;
            }

			// Selects every collected field before either session is initialized.
			PMInterop.pmSetFields(puFieldID, uFieldCnt);

			// Startup Session
			PMInterop.pmInitSessionData(0, ref m_aSessions[0]);

			// pmGetRecordEx takes no session argument, so this loop sits directly after the
			// startup init call and before the shutdown one.
			for (uint dwRecordNum = 0; dwRecordNum < m_aSessions[0].dwRecordCount; ++dwRecordNum)
			{
                PMSESSIONRECORD pmSessionRecord = new PMSESSIONRECORD();

				/* Retrieve the record snapshot data */
                PMInterop.pmGetRecordEx(dwRecordNum, ref pmSessionRecord);

				string exeName = pmSessionRecord.strProcessName;

				// The first lookup key is the process name plus a space and the arguments when
				// there are any, so app.exe with -x becomes "app.exe -x"; with empty arguments it
				// is the bare process name.
				if (pmSessionRecord.strArguments != "")
				{
					exeName = exeName + " " + pmSessionRecord.strArguments;
				}

				XElement infoItem = ExternalSoftwareInformation.Instance.SoftwareInformation(exeName);
				// No entry for the full command, so the bare process name is tried next.
				if (infoItem == null)
				{
					// try the process name
					infoItem = ExternalSoftwareInformation.Instance.SoftwareInformation(
						pmSessionRecord.strProcessName);
				}

				// Neither key matched, so an info element is built whose name, status, command,
				// description and source children all hold the localized unknown text.
				if (infoItem == null)
				{
					// we don't know this process get strings from the resource file.
                    string temp = Globals.GetString("IDS_UNKNOWN");
                    infoItem = new XElement("info");
					infoItem.Add(new XElement("name", temp));
					infoItem.Add(new XElement("status", temp));
					infoItem.Add(new XElement("command", temp));
					infoItem.Add(new XElement("description", temp));
					infoItem.Add(new XElement("source", temp));
				}

				SessionItem item = new SessionItem(pmSessionRecord, infoItem, PM_STATE.PM_STARTUP);
				// A process name of a single space is shown as the literal Unknown, not the
				// localized string.
				if (item.ProcessName == " ")
				{
					item.ProcessName = "Unknown";
				}
				m_StartupSessionItems.Add(item);
			}

			// Shutdown Session
            m_aSessions[1].bIsShutdown = true;
			PMInterop.pmInitSessionData(0, ref m_aSessions[1]);

			// Same steps as the startup loop, run after the shutdown init call; items are tagged
			// PM_SHUTDOWN and go to the shutdown list.
			for (uint dwRecordNum = 0; dwRecordNum < m_aSessions[1].dwRecordCount; dwRecordNum++)
			{
                PMSESSIONRECORD pmSessionRecord = new PMSESSIONRECORD();

				/* Retrieve the record snapshot data */
				PMInterop.pmGetRecordEx(dwRecordNum, ref pmSessionRecord);

				string exeName = pmSessionRecord.strProcessName;

				if (pmSessionRecord.strArguments != "")
				{
					exeName = exeName + " " + pmSessionRecord.strArguments;
				}

				XElement infoItem = ExternalSoftwareInformation.Instance.SoftwareInformation(exeName);
				if (infoItem == null)
				{
					// try the process name
					infoItem = ExternalSoftwareInformation.Instance.SoftwareInformation(
						pmSessionRecord.strProcessName);
				}

				if (infoItem == null)
				{
                    string temp = Globals.GetString("IDS_UNKNOWN");
                    infoItem = new XElement("info");
					infoItem.Add(new XElement("name", temp));
					infoItem.Add(new XElement("status", temp));
					infoItem.Add(new XElement("command", temp));
					infoItem.Add(new XElement("description", temp));
					infoItem.Add(new XElement("source", temp));
				}

				SessionItem item = new SessionItem(pmSessionRecord, infoItem, PM_STATE.PM_SHUTDOWN);
				if (item.ProcessName == " ")
				{
					item.ProcessName = "Unknown";
				}
				m_ShutdownSessionItems.Add(item);
			}
		}

        /// <summary>
        /// Runs when the garbage collector finalizes the instance and releases the native session
        /// data container.
        /// </summary>
        ~PMDataManager()
        {
            /* De-Init Session Data Container */
            PMInterop.pmDeInitSessionData();
        }

        /// <summary>
        /// The first call builds the instance, whose constructor does all the native reads; later
        /// calls return the same object.
        /// </summary>
        public static PMDataManager Instance()
        {
            if (m_Instance == null)
            {
                m_syncRoot = new Object();
                lock (m_syncRoot)
                {
                    m_Instance = new PMDataManager();
                }
            }

            return (m_Instance);
        }

		/// <summary>
		/// 0 reads the startup session and 1 the shutdown session; any other ID is outside the
		/// two-slot array and throws IndexOutOfRangeException.
		/// </summary>
		public uint RecordCount(uint uSessionID)
		{
            uint count;

			lock (m_syncRoot)
			{
                count = m_aSessions[uSessionID].dwRecordCount;
			}
            return (count);
		}

        /// <summary>
        /// Returns the display name of the item with the largest CPU value, scanning the startup
        /// list for ID 0 and the shutdown list for any other ID. The comparison is strict, so with
        /// values 5, 9, 9 the first 9 wins; an empty list or all-zero values give an empty string.
        /// </summary>
        public string HighestCPUUser(uint uSessionID)
        {
            ulong uCPU = 0;
            string userName = "";

            lock (m_syncRoot)
            {
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.CPUValue > uCPU)
                    {
                        uCPU = item.CPUValue;
                        userName = item.ProcessDisplayName;
                    }
                }
            }

            return (userName);
        }

        /// <summary>
        /// Same scan as HighestCPUUser but returns the value itself, 0 when the list is empty or
        /// every value is 0.
        /// </summary>
        public ulong HighestCPUAmount(uint uSessionID)
        {
            ulong uCPU = 0;

            lock (m_syncRoot)
            {
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.CPUValue > uCPU)
                    {
                        uCPU = item.CPUValue;
                    }
                }
            }

            return (uCPU);
        }

        /// <summary>
        /// Largest memory value in the chosen list, 0 when none is above 0.
        /// </summary>
        public ulong HighestMemoryAmount(uint uSessionID)
        {
            ulong uMemory = 0;

            lock (m_syncRoot)
            {
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.MemoryValue > uMemory)
                    {
                        uMemory = (ulong)item.MemoryValue;
                    }
                }
            }

            return (uMemory);
        }

        /// <summary>
        /// Largest disk I/O value in the chosen list, 0 when none is above 0.
        /// </summary>
        public ulong HighestDiskIOAmount(uint uSessionID)
        {
            ulong uIO = 0;

            lock (m_syncRoot)
            {
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.DiskIOValue > uIO)
                    {
                        uIO = item.DiskIOValue;
                    }
                }
            }

            return (uIO);
        }

        /// <summary>
        /// Display name of the first item holding the largest disk I/O value, or an empty string
        /// when none is above 0.
        /// </summary>
        public string HighestDiskIOUser(uint uSessionID)
        {
            ulong uIOValue = 0;
			string psFriendlyName = "";

            lock (m_syncRoot)
            {
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.DiskIOValue > uIOValue)
                    {
                        uIOValue = item.DiskIOValue;
						psFriendlyName = item.ProcessDisplayName;
                    }
                }
            }

            return (psFriendlyName);
        }

		/// <summary>
		/// Display name of the first item holding the largest memory value, or an empty string when
		/// none is above 0.
		/// </summary>
		public string HighestMemoryUser(uint uSessionID)
		{
            ulong memory = 0;
			string psFriendlyName = "";

			lock (m_syncRoot)
			{
                List<SessionItem> currentList;

                if (uSessionID == 0)
                {
                    currentList = m_StartupSessionItems;
                }
                else
                {
                    currentList = m_ShutdownSessionItems;
                }

                foreach (SessionItem item in currentList)
                {
                    if (item.MemoryValue > memory)
                    {
                        memory = (ulong)item.MemoryValue;
						psFriendlyName = item.ProcessDisplayName;
                    }
                }
			}

            return (psFriendlyName);
		}

        public string StartupTimestamp
        {
            get
            {
                // dwStart is read as seconds after the Unix epoch in UTC and shown in local time
                // with the short g pattern; a dwStart of 3600 yields one hour past the epoch,
                // converted to local time.
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(m_aSessions[0].dwStart).ToLocalTime();
                return (start.ToString("g"));
            }
        }

        public string ShutdownTimestamp
        {
            get
            {
                // Each read opens the property store again and fetches the stored SYSTEMTIME.
                CPropMgrProxy propMgrProxy = new CPropMgrProxy();
                propMgrProxy.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 1u);

				SYSTEMTIME sysTime = new SYSTEMTIME();
                propMgrProxy.GetStruct("ShutdownTimestamp", ref sysTime, (uint)Marshal.SizeOf(sysTime));

                // A zero year cannot build a DateTime, which needs year 1 or later, so the current
                // local time is shown instead.
                if (sysTime.wYear == 0)
                {
                    return (DateTime.Now.ToString("g")); 
                }
                else
                {
                    // The stored fields are taken as UTC and passed to Globals.LocalTime before
                    // formatting.
                    DateTime utcTime = new DateTime(sysTime.wYear, sysTime.wMonth, sysTime.wDay,
                        sysTime.wHour, sysTime.wMinute, sysTime.wSecond, sysTime.wMilliseconds, DateTimeKind.Utc);

                    DateTime localTime = Globals.LocalTime(utcTime);
                    return (localTime.ToString("g"));
                }
            }
        }

        /// <summary>
        /// The averages come straight from the session structs filled in Initialize, index 0 for
        /// startup and 1 for shutdown.
        /// </summary>
        public ulong AverageStartupCPUUtilization
        {
            get
            {
                return (m_aSessions[0].dwAverageCPU);
            }
        }

        public ulong AverageStartupMemoryUtilization
        {
            get
            {
                return (m_aSessions[0].dwAverageMem);
            }
        }

        public ulong AverageShutdownCPUUtilization
        {
            get
            {
                return (m_aSessions[1].dwAverageCPU);
            }
        }

        public ulong AverageShutdownMemoryUtilization
        {
            get
            {
                 return (m_aSessions[1].dwAverageMem);
            }
        }

		public ulong AverageStartupIOUtilization
		{
			get
			{
				return (m_aSessions[0].dwAverageDisk);
			}
		}

		public ulong AverageShutdownIOUtilization
		{
			get
			{
				return (m_aSessions[1].dwAverageDisk);
			}
		}

        /// <summary>
        /// Each read copies the list into a new ObservableCollection, so changes to the returned
        /// collection do not reach the internal list.
        /// </summary>
        public ObservableCollection<SessionItem> StartupSessions
        {
            get
            {
                return (new ObservableCollection<SessionItem>(m_StartupSessionItems)); 
            }
        }

        public ObservableCollection<SessionItem> ShutdownSessions
        {
            get
            {
                return (new ObservableCollection<SessionItem>(m_ShutdownSessionItems)); 
            }
        }
	}

} // end namespace PCAnalyzerUI.Classes

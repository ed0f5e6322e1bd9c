using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using ProcessDBDataLayer.DatabaseSQLite;

namespace PCAnalyzerUI {
	/// <summary>
	/// Datagrid Control Logic
	/// </summary>
	public partial class ProcessDatagridControl :
		System.Windows.Controls.UserControl,
		System.ComponentModel.INotifyPropertyChanged

	{
		#region Fields

		//Session Info Struct
		private PMSESSIONINFO g_sSessionInfo = new PMSESSIONINFO();

		//Sort Value (CPU, Disk IO, Memory Usage)
		private SORT_VALUE_TYPE g_SortValue;

		//Process Manager State (Active, Startup, Shutown)
		private PM_STATE m_ViewState;

		//Information representing the fields (Process Name, Pid, Command line, ect)
		private List<PMFIELDINFO> g_listPMFieldInfo = new List<PMFIELDINFO>();

		//List of processes collected
		private volatile ObservableCollection<SessionItem> g_listSessionItems =
																new ObservableCollection<SessionItem>();

		//Greatest Utilization Value (Chart Line Height)
		private ulong m_GreatestUtilizationValue = 0;

		//Selected process, used by chart
		private static SessionItem m_CurrentItem  = null;

		//Mutex for thread protection
		private volatile Mutex m_Mutex = new Mutex();

		//Event handler which notifies the datagrid UI that the datasource has been updated
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Accessors and Mutators
		/// <summary>
		/// displays if it is the startup or shutdown window analyzing
		/// </summary>
		public bool IsStartup
		{
			get; set;
		}

		/// <summary>
		/// Sets the greatest utilization value, which is used for chart line height and resource bar sizes
		/// </summary>
		public ulong GreatestUtilizationValue
		{
			get { return m_GreatestUtilizationValue; }
			set { m_GreatestUtilizationValue = value;  }
		}
		#endregion

		#region Constructor
		public ProcessDatagridControl()
		{
			//Initialize UI
			this.InitializeComponent();

			//Ensure that thread will start
			m_bStopThread = false;
		}

		/// <summary>
		/// Destructor, for cleanup of thread
		/// </summary>
		~ProcessDatagridControl()
		{
			// The loop checks the stop flag once per pass, after its 1000 ms sleep, so Join can
			// block for about that long plus one pass.
			if (m_UpdateThread != null)
			{
				//Stop Thread
				m_bStopThread = true;

				//Join thread
				m_UpdateThread.Join();
			}
		}

		/// <summary>
		/// Notify UI that the property was changed so the UI can update
		/// </summary>
		/// <param name="i_strPropertyName"></param>
		private void NotifyPropertyChanged(String i_strPropertyName)
		{
			if (PropertyChanged != null)
			{
				//ui can now reflect changes made to the given property
				PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
			}
		}
		#endregion

		#region Init Methods
		/// <summary>
		/// Initializes the session data, should be called prior to displaying the control.
		/// </summary>
		/// <param name="i_eState"></param>
		public void InitializeView(PM_STATE i_eState)
		{
			//Init controls
			processTreeControl.InitializeView();

			//Open Settings file
			CPropMgrProxy stgSettings = new CPropMgrProxy();
			stgSettings.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 0);

			//settings to initialize
			uint dwValue = 0;


			//Initialize Session Data
			if (i_eState == PM_STATE.PM_STARTUP)
			{
				PMInterop.pmInitSessionData(0, ref g_sSessionInfo);	//active

				//retrieve sort selection
				stgSettings.GetDWORD("StartupSortSelection", ref dwValue);
				g_SortValue = (SORT_VALUE_TYPE)dwValue;

				IsStartup = true;
			}
			else if (i_eState == PM_STATE.PM_SHUTDOWN)
			{
				//flag session record
				g_sSessionInfo.bIsShutdown = true;

				PMInterop.pmInitSessionData(0, ref g_sSessionInfo);	//active

				//retrieve sort selection
				stgSettings.GetDWORD("ShutdownSortSelection", ref dwValue);
				g_SortValue = (SORT_VALUE_TYPE)dwValue;

				IsStartup = false;
			}

			//clean up
			stgSettings.Dispose();

			//update view
			comboListSort.SelectedIndex = (int)g_SortValue;

			if (i_eState == PM_STATE.PM_SHUTDOWN ||
				i_eState == PM_STATE.PM_STARTUP)
			{
				//Set Item Count
				textItems.Text = g_sSessionInfo.dwRecordCount.ToString();

				//Set Initial Average Utilization
				textAvgUtilization.Text = g_sSessionInfo.dwAverageCPU.ToString();

				//Set Timestamp 
				DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0,
							DateTimeKind.Utc).AddSeconds(g_sSessionInfo.dwStart);

				//Convert UTC Time to Local Time
				DateTime ldt = Globals.LocalTime(dt);

				//Display TIme
				textDate.Text = ldt.ToString("f");

				//Load Process Manager files
				LoadGridDataProcessManager();
			}
			else
			{
				//Set display date as now
				textDate.Text = DateTime.Now.ToString("f");

				//Load DB Entries
				LoadGridDataDBEngine();
			}

			//Set Utilization Headers
			SetUtilizationHeaders();
			m_ViewState = i_eState;

			//Start Update Thread
			if (m_ViewState == PM_STATE.PM_ACTIVE)
			{
				// IsBackground lets the process exit without this thread being stopped first.
				m_UpdateThread = new Thread(UpdateActiveProcessInfo);
				m_UpdateThread.IsBackground = true;
				m_UpdateThread.Start();
			}
		}

		/// <summary>
		/// creates a session item using database.  does not add to list
		/// </summary>
		/// <param name="p"></param>
		private SessionItem CreateSessionItem(MonitoredProcess p)
		{
			PMSESSIONRECORD sr = new PMSESSIONRECORD();

			/* Calculate Utilization Values */
			sr.dwCPUValue = Convert.ToUInt32(p.KernelModeTime / 1000000);
			// .Value throws InvalidOperationException when a count is null. In an unchecked
			// context the casts keep only the low 32 bits, and the sum can wrap.
			sr.dwDiskIOValue = (UInt32)p.ReadOperationCount.Value + (UInt32)p.WriteOperationCount.Value;
			// A working set above uint.MaxValue is stored as uint.MaxValue, the DWORD's largest.
			sr.dwMemoryValue = (uint)Math.Min(p.WorkingSetSize.GetValueOrDefault(), uint.MaxValue);

			sr.dwPid = Convert.ToUInt32(p.ProcessId);
			// The command line is split on every space and the first token is taken as the path. A
			// quoted path containing spaces is therefore cut at its first space, and the remaining
			// tokens become lookup arguments.
			string[] strArguments = p.CommandLine.Split(' ');
			sr.strPath = strArguments[0];
			sr.strProcessName = p.Name;

			// This builds the same "name arguments" key shape that LoadGridDataProcessManager uses
			// for its lookup.
			String strCmd = p.Name;

			for (int i = 1; i < strArguments.Length; ++i)
			{
				strCmd += " " + strArguments[i];
			}

			/* Get process information */
			XElement xSoftwareInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(strCmd);

			// If the lookup with arguments finds nothing, it falls back to the bare process name.
			if (xSoftwareInfo == null)
				xSoftwareInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(p.Name);

			// When both lookups fail, every item still gets an info element with the same five
			// children, each holding the localized unknown text.
			if ((xSoftwareInfo == null))
			{

				string strUnknown = Globals.GetString("IDS_UNKNOWN");
				xSoftwareInfo = new XElement("info");
				xSoftwareInfo.Add(new XElement("name", strUnknown));
				xSoftwareInfo.Add(new XElement("status", strUnknown));
				xSoftwareInfo.Add(new XElement("command", strUnknown));
				xSoftwareInfo.Add(new XElement("description", strUnknown));
				xSoftwareInfo.Add(new XElement("source", strUnknown));
			}
			return new SessionItem(sr, xSoftwareInfo);

		}

		/// <summary>
		/// Loads the datagrid using DBEngine
		/// </summary>
		private void LoadGridDataDBEngine()
		{

			MonitoredProcess[] ps;
			try {
				ps = DBDataManager.Instance().GetCurrentProcesses().ToArray();
			}
			catch (Exception) {
				return;
			}
			foreach (MonitoredProcess p in ps) {
				// Exact-name matches skip these two entries, and the live update skips the same
				// names.
				if (p.Name == "System Idle Process" || p.Name == "System")
					continue;
				/* Create session record and add it to the collections */

				SessionItem si = CreateSessionItem(p);

				/* Find the highest weight for the chart (used for transfering width) */
				if (si.CPUValue > m_GreatestUtilizationValue)
				{
					m_GreatestUtilizationValue = si.CPUValue;
				}

				// Only a name equal to one space is replaced.
				if (si.ProcessName == " ")
					si.ProcessName = "Unknown";

				si.SortType = g_SortValue;

				g_listSessionItems.Add(si);
			}

			//Set Datagrid's sorce
			datagridProcessInfo.ItemsSource = g_listSessionItems;

			// Sorting reads the default view of ItemsSource, so it must come after the assignment
			// above.
			SortGrid();
		}

		/// <summary>
		/// Loads the datagrid using PMInterop
		/// </summary>
		private void LoadGridDataProcessManager()
		{


			uint dwFieldCount = PMInterop.pmGetFieldCount();
			uint[] pdwFieldNumbers = new uint[dwFieldCount];

			uint Counter = 0;
			for (uint f = 0; f < dwFieldCount; f++)
			{
				PMFIELDINFO fi = new PMFIELDINFO();
				PMInterop.pmGetFieldInfo(f, ref fi);
				g_listPMFieldInfo.Add(fi);
				pdwFieldNumbers[Counter++] = f;
			}

			// Counter equals dwFieldCount here, so the second argument is one less than the array
			// length, e.g. 5 for six fields. With zero fields the unsigned subtraction wraps to
			// uint.MaxValue.
			PMInterop.pmSetFields(pdwFieldNumbers, Counter - 1);

			/* Populate DataGrid With Process Data */

			for (uint i = 0; i < g_sSessionInfo.dwRecordCount; ++i)
			{
				PMSESSIONRECORD sr = new PMSESSIONRECORD();
				PMInterop.pmGetRecordEx(i, ref sr);

				/* Get process information */
				String strCmd = sr.strProcessName;
				if (sr.strArguments != "")
					strCmd += " " + sr.strArguments;

				XElement xSoftwareInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(strCmd);

				if (xSoftwareInfo == null)
					xSoftwareInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(sr.strProcessName);

				if ((xSoftwareInfo == null))
				{

					string strUnknown = Globals.GetString("IDS_UNKNOWN");
					xSoftwareInfo = new XElement("info");
					xSoftwareInfo.Add(new XElement("name", strUnknown));
					xSoftwareInfo.Add(new XElement("status", strUnknown));
					xSoftwareInfo.Add(new XElement("command", strUnknown));
					xSoftwareInfo.Add(new XElement("description", strUnknown));
					xSoftwareInfo.Add(new XElement("source", strUnknown));
				}

				// The CPU value is scaled down by 10^9 before the item is built, so SessionItem
				// and the greatest-value search below both see the scaled number.
				sr.dwCPUValue = sr.dwCPUValue / 1000000000;
				/* Create session record and add it to the collections */
				SessionItem si = new SessionItem(sr, xSoftwareInfo);

				/* Find the highest weight for the chart (used for transfering width) */
				switch (g_SortValue)
				{
				case SORT_VALUE_TYPE.SVT_CPU:
				{
					if (si.CPUValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = si.CPUValue;
					}

					si.SortType = SORT_VALUE_TYPE.SVT_CPU;
					break;
				}
				case SORT_VALUE_TYPE.SVT_DISK:
				{
					if (si.DiskIOValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = si.DiskIOValue;
					}

					si.SortType = SORT_VALUE_TYPE.SVT_DISK;
					break;
				}
				case SORT_VALUE_TYPE.SVT_MEMORY:
				{
					if (si.MemoryValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = (ulong)si.MemoryValue;
					}

					si.SortType = SORT_VALUE_TYPE.SVT_MEMORY;
					break;
				}
				}

				// This check runs for every sort type. Under disk or memory sorting, the greatest
				// value therefore becomes the larger of that metric's maximum and the CPU maximum.
				if (si.CPUValue > m_GreatestUtilizationValue)
				{
					m_GreatestUtilizationValue = si.CPUValue;
				}

				if (si.ProcessName == " ")
					si.ProcessName = "Unknown";

				si.SortType = g_SortValue;

				g_listSessionItems.Add(si);

			}

			//Set Datagrid's sorce
			datagridProcessInfo.ItemsSource = g_listSessionItems;

			SortGrid();
		}
		
		#endregion

		#region Data Grid Event Handlers
		#region Expander Event Handlers
		/// <summary>
		/// Event handler for expanding the selected process/session item.
		/// Shows the software information (description, status, source, etc).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void expanderProcessGrid_Expanded(object sender, RoutedEventArgs e)
		{
			// This walks up from the expander to its row, and nothing changes if there is no
			// DataGridRow ancestor. The match is on the exact type, so subclasses are not found.
			for (DependencyObject d = (DependencyObject)e.OriginalSource;
							d != null;
							d = VisualTreeHelper.GetParent(d))
			{
				if (d.GetType() == typeof(DataGridRow))
				{

					DataGridRow dgRow = d as DataGridRow;
					dgRow.DetailsVisibility = System.Windows.Visibility.Visible;
					return;
				}
			}
		}

		/// <summary>
		/// The search is depth-first, checking each child before its descendants. It returns the
		/// first exact type match, or null if there is none.
		/// </summary>
		private object FindChild(DependencyObject i_oParent, Type i_tType)
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(i_oParent); ++i)
			{
				DependencyObject oChild = VisualTreeHelper.GetChild(i_oParent, i);
				if (oChild.GetType() == i_tType)
				{
					return oChild;
				}

				if (VisualTreeHelper.GetChildrenCount(oChild) > 0)
				{
					object obj = FindChild(oChild, i_tType);
					if (obj != null)
					{
						return obj;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Event Handler that hides the software information/session item details when 
		/// collapsed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void expanderProcessGrid_Collapsed(object sender, RoutedEventArgs e)
		{
			for (DependencyObject d = (DependencyObject)e.OriginalSource;
							d != null;
							d = VisualTreeHelper.GetParent(d))
			{
				if (d.GetType() == typeof(DataGridRow))
				{
					DataGridRow dgRow = d as DataGridRow;
					dgRow.DetailsVisibility = System.Windows.Visibility.Collapsed;
					return;
				}
			}
		}
		#endregion	
		
		/// <summary>
		/// Handles when the list is sorted.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboListSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The value is reset first because the loop below only ever raises it.
			GreatestUtilizationValue = 0;

			// This guards against a call made while the datagrid field is still unassigned during
			// XAML loading.
			if (datagridProcessInfo != null)
			{
				datagridProcessInfo.SelectionUnit = DataGridSelectionUnit.Cell;

				//Thread protection for session items collection
				m_Mutex.WaitOne();
				for (int i = 0; i < g_listSessionItems.Count; ++i)
				{
					SessionItem si = g_listSessionItems[i];

					ComboBox cb = (ComboBox)e.OriginalSource;

					// g_SortValue is assigned only inside this loop. With an empty list it keeps
					// its previous value, and that value is the one saved and shown in the headers
					// below.
					switch (cb.SelectedIndex)
					{
					case (int)SORT_VALUE_TYPE.SVT_CPU:
					{
						if (si.CPUValue > m_GreatestUtilizationValue)
						{
							m_GreatestUtilizationValue = si.CPUValue;
						}

						si.SortType = g_SortValue = SORT_VALUE_TYPE.SVT_CPU;
						break;
					}
					case (int)SORT_VALUE_TYPE.SVT_DISK:
					{
						if (si.DiskIOValue > m_GreatestUtilizationValue)
						{
							m_GreatestUtilizationValue = si.DiskIOValue;
						}

						si.SortType = g_SortValue = SORT_VALUE_TYPE.SVT_DISK;
						break;
					}
					case (int)SORT_VALUE_TYPE.SVT_MEMORY:
					{
						if (si.MemoryValue > m_GreatestUtilizationValue)
						{
							m_GreatestUtilizationValue = (ulong)si.MemoryValue;
						}

						si.SortType = g_SortValue = SORT_VALUE_TYPE.SVT_MEMORY;
						break;
					}
					}

					//Update list with new value
					g_listSessionItems[i] = si;
				}
				m_Mutex.ReleaseMutex();

				// Clearing and then resetting ItemsSource makes the grid regenerate its rows from
				// the collection.
				datagridProcessInfo.ItemsSource = null;
				datagridProcessInfo.ItemsSource = g_listSessionItems;
				datagridProcessInfo.SelectionUnit = DataGridSelectionUnit.FullRow;

				//Write setting to settings file.
				CPropMgrProxy stgSettings = new CPropMgrProxy();
				stgSettings.OpenEx(Globals.GetStgFileName(), "PCAnalyzerUI", 0);

				// IsStartup is true only for the startup view, so the active view also saves under
				// ShutdownSortSelection.
				if (IsStartup)
					stgSettings.SetDWORD("StartupSortSelection", (uint)g_SortValue);
				else
					stgSettings.SetDWORD("ShutdownSortSelection", (uint)g_SortValue);

				stgSettings.Dispose();

				SortGrid();

				SetUtilizationHeaders();
			}
		}

		/// <summary>
		/// Call to sort the grid by the utilization value.
		/// </summary>
		private void SortGrid()
		{
			//verify that the grid isnt empty
			if (datagridProcessInfo.HasItems)
			{
				System.ComponentModel.ICollectionView view =
							CollectionViewSource.GetDefaultView(datagridProcessInfo.ItemsSource);

				view.SortDescriptions.Clear();
				// The sort names the SessionItem property DisplayValue as a string, so it must
				// match that property's name.
				view.SortDescriptions.Add(new SortDescription("DisplayValue", ListSortDirection.Descending));
				view.Refresh();

				// Changing the selection raises datagridProcessInfo_SelectionChanged, which
				// refreshes the process controls.
				datagridProcessInfo.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Sets the labels for the various utilization values (memory, cpu, disk io).
		/// </summary>
		private void SetUtilizationHeaders()
		{
			String strUtilizationType = "";
			String strUnit = "";
			UInt32 dwUtilizationValue = 0;
			String strMemoryValueShort = "";

			switch (g_SortValue)
			{
			case SORT_VALUE_TYPE.SVT_CPU:
			{
				strUtilizationType = Globals.GetString("IDS_CPU");
				strUnit = Globals.GetString("IDS_MILLISECS");
				dwUtilizationValue = g_sSessionInfo.dwAverageCPU;
				break;
			}
			case SORT_VALUE_TYPE.SVT_DISK:
			{
				strUtilizationType = Globals.GetString("IDS_DISKIO");
				strUnit = Globals.GetString("IDS_ACCESSES");
				dwUtilizationValue = g_sSessionInfo.dwAverageDisk;
				break;
			}
			case SORT_VALUE_TYPE.SVT_MEMORY:
			{
				strUtilizationType = Globals.GetString("IDS_MEMORY");

				// Element 0 is already formatted with two decimals, and a numeric format applied
				// to a string leaves it unchanged.
				string[] strMemVals = DisplayMemoryUtilization;
				strUnit = strMemVals[1];
				strMemoryValueShort = String.Format("{0:0.00}", strMemVals[0]);

				break;
			}
			}

			String strFormat;

			// average utilization header
			strFormat = Globals.GetString("IDS_AVG_UTILIZATION_HEADER");
			textAvgUtilizationHeader.Text = String.Format(strFormat, strUtilizationType);

			// utilization colum header
			strFormat = Globals.GetString("IDS_UTILIZATION_COL_HEADER");
			colUtilization.Header = String.Format(strFormat, strUtilizationType );

			// total
			strFormat = Globals.GetString("IDS_AVG_UTILIZATION");
			if (g_SortValue != SORT_VALUE_TYPE.SVT_MEMORY)
				strMemoryValueShort = String.Format(strFormat, dwUtilizationValue, strUnit);
			else
				strMemoryValueShort = String.Format(strFormat, strMemoryValueShort, strUnit);
			textAvgUtilization.Text = strMemoryValueShort;

		}

		/// <summary>
		/// Calculates the memory utilization (split into a two element list, { memory val, unit }).
		/// </summary>
		private String[] DisplayMemoryUtilization
		{
			get
			{
				double dMemoryValue = 0;
				String strMemoryType = "";

				/* Average Memory is displayed as KB in the Database */
				double dMB = g_sSessionInfo.dwAverageMem/1024.0;
				if (dMB >= 1)
				{
					double dGB = dMB / 1024;

					if (dGB >= 1)
					{
						strMemoryType = Globals.GetString("IDS_GIGABYTES");
						dMemoryValue = dGB;
					}
					else
					{
						strMemoryType = Globals.GetString("IDS_MEGABYTES");
						dMemoryValue = dMB;
					}
				}
				else
				{
					strMemoryType = Globals.GetString("IDS_KILOBYTES");
					dMemoryValue = g_sSessionInfo.dwAverageMem;
				}

				String str1 = String.Format("{0:0.00}", dMemoryValue);
				return new string[] { str1, strMemoryType };
			}
		}
		#endregion

		#region Chart Controls
		/// <summary>
		/// This event handler gets called when the chart is displayed in the datagrids rowdetails.
		/// Responsible for populating the chart with historical data
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chartMain_Loaded(object sender, RoutedEventArgs e)
		{
			ProcessInformationChart chart = sender as ProcessInformationChart;

			if (chart.IsVisible)
			{
				DependencyObject d = (DependencyObject)sender;
				DataGridRow dgRow = null;

				List<ProcessInformationDataPoint> pidp = new List<ProcessInformationDataPoint>();

				/* Find Data Grid and selected Grid Row */
				for (; d != null; d = VisualTreeHelper.GetParent(d))
				{
					if (d.GetType() == typeof(DataGridRow))
					{
						dgRow = d as DataGridRow;
						break;
					}
				}

				if (d != null)
				{
					/* Get session item of row containing selected control */
					SessionItem session_item = dgRow.Item as SessionItem;
					// The first record is its own baseline, so its point always has zero deltas.
					// Deltas follow the order in which the records are returned; the OrderBy at
					// the end only reorders the finished points.
					MonitoredProcess[] mps = Globals.DBEngine().GetRecentProcessRecordsByPid(5u, session_item.Pid);

					if (mps.Length > 0)
					{
						Int64? dwPrevKernelTime = mps[0].KernelModeTime;
						Int64? dwPrevDiskRead   = mps[0].ReadTransferCount;
						Int64? dwPrevDiskWrite  = mps[0].WriteTransferCount;

						//Convert MonitoredProcess object to MonitoredProcessDataPoint object
						for (UInt32 j = 0; j < mps.Length; ++j)
						{
							Int64? dwKernelTime = mps[j].KernelModeTime;
							Int64? dwWorkingSet = mps[j].WorkingSetSize;
							Int64? dwDiskRead   = mps[j].ReadTransferCount;
							Int64? dwDiskWrite  = mps[j].WriteTransferCount;

							ProcessInformationDataPoint mpdp =
											new ProcessInformationDataPoint
											{
												TimeStamp = mps[j].TimeStamp,
												UserModeTime = dwKernelTime - dwPrevKernelTime
											};

							// Null or negative deltas and any delta under 1000000 become 0: a
							// delta of 2500000 gives 2, and 999999 gives 0. The delta is of
							// KernelModeTime.
							mpdp.UserModeTime = (mpdp.UserModeTime/1000000 > 0) ? 
																mpdp.UserModeTime/1000000 : 0;
							
							dwPrevKernelTime = dwKernelTime;
							
							mpdp.WorkingSetSize = dwWorkingSet;
							mpdp.WorkingSetSize = (mpdp.WorkingSetSize/1048576 > 0) ? 
															(mpdp.WorkingSetSize/1048576) : 0;
							
							// Unlike its neighbours this value is not clamped, so a null
							// PageFileUsage stays null.
							mpdp.PageFileUsage = mps[j].PageFileUsage/1048576;
							
							// Transfer counts are differenced against the previous record, divided
							// by 1048576, and clamped at 0 in the same way as the CPU delta.
							mpdp.DiskReadCount = dwDiskRead - dwPrevDiskRead;
							mpdp.DiskReadCount =
							(mpdp.DiskReadCount/1048576 > 0) ? mpdp.DiskReadCount /1048576 : 0;
							dwPrevDiskRead = dwDiskRead;
							
							mpdp.DiskWriteCount = dwDiskWrite - dwPrevDiskWrite;
							mpdp.DiskWriteCount =
							(mpdp.DiskWriteCount/1048576 > 0) ? mpdp.DiskWriteCount/1048576 : 0;
							dwPrevDiskWrite = dwDiskWrite;
							
							pidp.Add (mpdp);
						}

						//Set the itemsource and sort data points by date
						chart.SetItemsSource(
						pidp.OrderBy(x => x.TimeStamp).ToArray());
					}
				}
			}
		}
		
		/// <summary>
		/// Occurs when a datagrid row is slected.  Used for updating the chart.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void datagridProcessInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			DataGrid datagrid = sender as DataGrid;

			if (!datagrid.HasItems || datagrid.SelectedItems.Count == 0)
				return;
			UpdateProcessControls(datagrid.SelectedItems[0] as SessionItem);
		}

		/// <summary>
		/// Updates the process control component, returns the process information.
		/// </summary>
		/// <param name="i_Session"></param>
		private void UpdateProcessControls(SessionItem i_Session)
		{
			try
			{

				// m_CurrentItem is static, so all instances of this control share one current
				// item.
				m_CurrentItem = i_Session;
				// The name is set before the process lookup. If GetProcessById or PriorityClass
				// throws, the catch leaves the new name beside the previous priority text.
				processContolsControl.ProcessName = m_CurrentItem.ProcessDisplayName;
				Process process = Process.GetProcessById(Convert.ToInt32(m_CurrentItem.Pid));

				switch (process.PriorityClass)
				{
				case ProcessPriorityClass.RealTime:
					processContolsControl.ProcessPriority = "Realtime";
					break;
				case ProcessPriorityClass.High:
					processContolsControl.ProcessPriority = "High";
					break;
				case ProcessPriorityClass.AboveNormal:
					processContolsControl.ProcessPriority = "Above Normal";
					break;
				case ProcessPriorityClass.Normal:
					processContolsControl.ProcessPriority = "Normal";
					break;
				case ProcessPriorityClass.BelowNormal:
					processContolsControl.ProcessPriority = "Below Normal";
					break;
				case ProcessPriorityClass.Idle:
					processContolsControl.ProcessPriority = "Idle";
					break;
				// A priority class outside these six leaves the previous text in place.
				default:
					break;
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Gets the currentItems/SessionItem information.
		/// </summary>
		internal static SessionItem CurrentItem
		{
			get { return m_CurrentItem; }
		}
		#endregion

		#region Update/Active View Thread

		private volatile bool m_bStopThread;
		private Thread m_UpdateThread;

		/// <summary>
		/// Thread object for updating the datagrids data source.  Collects and adds new 
		/// Data grid rows as they appear.
		/// </summary>
		private void UpdateActiveProcessInfo()
		{
			while (!m_bStopThread)
			{
				//Only update while properties are being viewed
				if (datagridProcessInfo.IsVisible)
				{
					MonitoredProcess[] ps = DBDataManager.Instance().GetCurrentProcesses().ToArray();

					//Add/Update processes
					bool bFound = false;
					foreach (MonitoredProcess mp in ps)
					{
						if (mp.Name == "System Idle Process" || mp.Name == "System")
							continue;

						//Find corresponding record in expanded list
						foreach (SessionItem si in g_listSessionItems)
						{
							if (mp.ProcessId == si.Pid)
							{
								SetGreatestUtilizationValue();

								//Update UI
								//We found a match, lets use dispatcher to update data outside of UI thread
								Dispatcher.Invoke(
										System.Windows.Threading.DispatcherPriority.Normal,
										(Action)delegate
										{
											/* Found a match, update record */
											bFound = true;
											// Kernel plus user time: 30000000 + 20000000 gives 50.
											si.CPUValue = Convert.ToUInt32((mp.KernelModeTime + mp.UserModeTime) / 1000000);
											si.DiskIOValue = (UInt32)mp.ReadOperationCount + (UInt32)mp.WriteOperationCount;
											si.MemoryValue = Math.Min(mp.WorkingSetSize.GetValueOrDefault(), uint.MaxValue);

											si.NotifyPropertyChanged("FormattedValue");
											si.NotifyPropertyChanged("DisplayValue");

											NotifyPropertyChanged("GreatestUtilizationValue");
											NotifyPropertyChanged("AverageUtilization");
										}
									);
								break;
							}
						}

						//Match Not Found, check to see if there are any records in the expanded list that
						//need to be updated
						if (bFound)
						{
							//Match found @ row r, continue to find the next row to update
							bFound = false;
							continue;
						}
						else
						{
							SetGreatestUtilizationValue();

							/* Match not found, this is a new process, create Session Item object
							 * and add to collection
							 */

							Dispatcher.Invoke(
										System.Windows.Threading.DispatcherPriority.Normal,
										(Action)delegate
											{

											//Convert to a SessionItem
											SessionItem si = CreateSessionItem(mp);

											//Force UI Update--will call INotifyPropertyChanged
											m_Mutex.WaitOne();
											g_listSessionItems.Add(si);
											m_Mutex.ReleaseMutex();

											NotifyPropertyChanged("ItemCount");
											NotifyPropertyChanged("GreatestUtilizationValue");
											NotifyPropertyChanged("AverageUtilization");
										}
									);
						}
					}




					//update for HasExited flag
					m_Mutex.WaitOne();
					// The exited flag is only ever set here, never cleared. A pid that
					// GetProcessById cannot find also counts as exited.
					foreach (SessionItem si in g_listSessionItems)
					{
						try
						{
							Process p = Process.GetProcessById(Convert.ToInt32(si.Pid));

							if (p.HasExited)
								si.HasExited = true;
						}
						catch (Exception)
						{
							//Process no longer exists
							si.HasExited = true;
						}
					}
					m_Mutex.ReleaseMutex();
				}

				//Sleep for 1 second
				System.Threading.Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Gets the itemcount for the UI
		/// </summary>
		public UInt32 ItemCount
		{
			get { return Convert.ToUInt32(datagridProcessInfo.Items.Count); }
		}

		/// <summary>
		/// Gets the Average utilization value for the UI
		/// </summary>
		public ulong AverageUtilization
		{
			get
			{
				switch (m_ViewState)
				{
				case PM_STATE.PM_ACTIVE:
				{
					ulong ulResult;

					//Calculate the Average Utilization
					switch (g_SortValue)
					{
					case SORT_VALUE_TYPE.SVT_CPU:
						{
							ulResult = 0;
							foreach (SessionItem si in g_listSessionItems)
							{
								ulResult += si.CPUValue;
							}


							// This integer division truncates: CPU values 3, 4 and 4 give 11 / 3 =
							// 3. With an empty list the divisor is zero and DivideByZeroException
							// is thrown.
							return ulResult / (uint)g_listSessionItems.Count;
							
						}
					// In the active view only CPU has an average; disk and memory report 0.
					case SORT_VALUE_TYPE.SVT_DISK:
						return 0;
					case SORT_VALUE_TYPE.SVT_MEMORY:
						return 0;
					}
					break;
				}
				case PM_STATE.PM_STARTUP:
				case PM_STATE.PM_SHUTDOWN:
				{

					/* Retrieve the correct average utilization value */
					switch (g_SortValue)
					{
					case SORT_VALUE_TYPE.SVT_CPU:
					{
						return g_sSessionInfo.dwAverageCPU;
					}
					case SORT_VALUE_TYPE.SVT_DISK:
					{
						return g_sSessionInfo.dwAverageDisk;
					}
					case SORT_VALUE_TYPE.SVT_MEMORY:
					{
						return g_sSessionInfo.dwAverageMem;
					}
					}
					break;
				}
				default:
					return 0;	
				}
				return 0;
			}
		}

		/// <summary>
		/// Updates the Greatest utilization value after the thread adds/updates a record
		/// </summary>
		private void SetGreatestUtilizationValue()
		{
			switch (g_SortValue)
			{
			case SORT_VALUE_TYPE.SVT_CPU:
			{
				foreach (var rec in g_listSessionItems)
				{
					if (rec.CPUValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = rec.CPUValue;
					}
				}

				break;
			}
			case SORT_VALUE_TYPE.SVT_DISK:
			{
				foreach (var rec in g_listSessionItems)
				{
					if (rec.DiskIOValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = rec.DiskIOValue;
					}
				}

				break;
			}
			case SORT_VALUE_TYPE.SVT_MEMORY:
			{
				foreach (var rec in g_listSessionItems)
				{
					if (rec.MemoryValue > m_GreatestUtilizationValue)
					{
						m_GreatestUtilizationValue = (ulong)rec.MemoryValue;
					}
				}

				break;
			}
			}
		}
		#endregion


		#region Analyze Page Event Handlers
		/// <summary>
		/// Handles changes in view between Normal / Advanced
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex="0" in the XAML raises this handler during InitializeComponent, before
			// the controls declared after the combo box exist. IsInitialized is still false at
			// that point.
			if (this.IsInitialized)
			{
				ComboBox cb = (ComboBox)e.OriginalSource;

				//Normal View
				if (cb.SelectedIndex == 0)
				{
					comboListSort.IsEnabled = true;
					processTreeControl.Visibility = System.Windows.Visibility.Hidden;
					datagridProcessInfo.Visibility = System.Windows.Visibility.Visible;
					textSortBy.Visibility = System.Windows.Visibility.Visible;
					comboListSort.Visibility = System.Windows.Visibility.Visible;
				}
				//Advanced view
				else
				{
					comboListSort.IsEnabled = false;
					datagridProcessInfo.Visibility = System.Windows.Visibility.Hidden;
					processTreeControl.Visibility = System.Windows.Visibility.Visible;
					textSortBy.Visibility = System.Windows.Visibility.Hidden;
					comboListSort.Visibility = System.Windows.Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Handle events when an item is selected from the process tree view
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void processTreeControl_Selected(object sender, RoutedEventArgs e)
		{
			TreeListViewItem tliItem = e.OriginalSource as TreeListViewItem;
			ProcessTreeItem ptiTemp = tliItem.Tag as ProcessTreeItem;

			// A pid that is not in the list yields null. m_CurrentItem then becomes null, and
			// UpdateProcessControls throws inside its try, so nothing on the controls changes.
			var SelectedNode = (from item in g_listSessionItems where item.Pid == ptiTemp.ProcessId select item).FirstOrDefault();
			m_CurrentItem = SelectedNode;

			UpdateProcessControls(SelectedNode);
		}
		#endregion
	}
}

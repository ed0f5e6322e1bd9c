/*
 * Wraps one native session record and an XML element of process information as a bindable row for
 * the UI, turning raw counters, codes and timestamps into localized, formatted text. Most getters
 * read the record or the XML on every call, so a value changed through a setter shows at the next
 * read. SortType picks which metric (CPU, memory or disk) feeds FormattedValue, DisplayValue,
 * SortTypeValue, HighestUtilization and ValueColumnHeader. UsePercentDisplay switches where the
 * memory value is stored and whether the display strings show percentages and byte rates.
 * Recommendation icons live in a static array that every item shares and each constructor reloads,
 * while the per-process icon is fetched from the shell once and cached.
 */
using BELVIVEL.Common;
using PCAnalyzerUI.Classes;
using PropMgrProxy;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace PCAnalyzerUI
{
    public class SessionItem : INotifyPropertyChanged
    {
        PMSESSIONRECORD m_SessionRecord;
        /// <summary>
        /// Shared by all instances; indexes 0 to 4 follow ImageSource's order: unnecessary,
        /// necessary, user choice, not recommended, unknown.
        /// </summary>
        static BitmapFrame[] g_Bitmaps = new BitmapFrame[5];
        /// <summary>
        /// Passed to PMDataManager by HighestUtilization; only the three-argument constructor sets
        /// it, otherwise it keeps the enum's default value.
        /// </summary>
        PM_STATE m_DisplayState;

        private BitmapFrame m_ProcessIcon = null;

        private XElement m_ProcessInfo;

        public event PropertyChangedEventHandler PropertyChanged;



        /// <summary>
        /// Within this class only HasExited and PercentCPUUsage raise the event, so bindings to the
        /// other properties are not told when they change.
        /// </summary>
        internal void NotifyPropertyChanged(string i_strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(i_strPropertyName));
            }
        }

        internal PMSESSIONRECORD SessionRecord
        {
            get { return m_SessionRecord; }
            set { m_SessionRecord = value; }
        }

        /// <summary>
        /// Decides both where MemoryValue is stored and whether DisplayValue shows percentages and
        /// rates; changing it raises no notification.
        /// </summary>
        bool bUsePercentDisplay = false;
        public bool UsePercentDisplay
        {
            get { return bUsePercentDisplay; }
            set { bUsePercentDisplay = value;  }
        }

        public SessionItem(PMSESSIONRECORD i_SessionRecord, XElement i_ProcessInfo)
        {
            m_SessionRecord = i_SessionRecord;
            m_ProcessInfo = i_ProcessInfo;
            LoadImages();
        }

        public SessionItem(PMSESSIONRECORD i_SessionRecord, XElement i_ProcessInfo, PM_STATE i_DisplayState)
        {
            m_SessionRecord = i_SessionRecord;
            m_ProcessInfo = i_ProcessInfo;
            m_DisplayState = i_DisplayState;
            LoadImages();
        }

        /// <summary>
        /// Falls back to the record's process name when the XML name is exactly "Unknown". This
        /// getter and the XML getters below need the named child element to exist, because Element
        /// returns null for a missing one and reading Value from null throws.
        /// </summary>
        public string ProcessDisplayName
        {
            get
            {
                return m_ProcessInfo.Element("name").Value == "Unknown" ? ProcessName : m_ProcessInfo.Element("name").Value;
            }
        }

        public string ProcessStatus
        {
            get
            {
                return m_ProcessInfo.Element("status").Value;
            }
        }
        public string ProcessCommand
        {
            get
            {
                return m_ProcessInfo.Element("command").Value;
            }
        }


        public string ProcessDescription
        {
            get
            {
                return m_ProcessInfo.Element("description").Value;
            }
        }

        public string ProcessInfoSource
        {
            get
            {
                return m_ProcessInfo.Element("source").Value;
            }
        }

        /// <summary>
        /// dwProcessType 0 means unknown, 1 a service, and any other value, such as 2, a process.
        /// </summary>
        public string ProcessDisplayType
        {
            get
            {
                if (m_SessionRecord.dwProcessType == 0)
                    return Globals.GetString("IDS_UNKNOWN");
                if (m_SessionRecord.dwProcessType == 1)
                    return Globals.GetString("IDS_SERVICE");
                else
                    return Globals.GetString("IDS_PROCESS");
            }
        }

        #region Details Columns

        /// <summary>
        /// Maps the single-letter status: N unnecessary, Y necessary, X not recommended, U user
        /// choice; any other text, including lowercase letters or an empty value, gives unknown.
        /// </summary>
        public string ProcessRecommendation
        {
            get
            {
                if (ProcessStatus == "N")
                    return Globals.GetString("IDS_UNNECESSARY");
                else if (ProcessStatus == "Y")
                    return Globals.GetString("IDS_NECESSARY");
                else if (ProcessStatus == "X")
                    return Globals.GetString("IDS_NOT_RECOMMENDED");
                else if (ProcessStatus == "U")
                    return Globals.GetString("IDS_USER_CHOICE");
                else
                    return Globals.GetString("IDS_UNKNOWN");
            }
        }

        public UInt32 ProcessType
        {
            get
            {
                return m_SessionRecord.dwProcessType;
            }
        }

        public SORT_VALUE_TYPE SortType
        {
            get;
            set;
        }

        public uint RecordID
        {
            get { return m_SessionRecord.dwRecordId; }
            set { m_SessionRecord.dwRecordId = value; }
        }
        /// <summary>
        /// dwStartTime counts seconds since the Unix epoch in UTC; it is shifted to local time and
        /// formatted with the culture's short date and short time pattern "g".
        /// </summary>
        public string StartTime
        {
            get
            {
                DateTime dtTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dtTime = dtTime.AddSeconds(m_SessionRecord.dwStartTime).ToLocalTime();
                return dtTime.ToString("g");
            }
        }
        public uint StopTime
        {
            get { return m_SessionRecord.dwStopTime; }
            set { m_SessionRecord.dwStopTime = value; }
        }
        public uint CPUValue
        {
            get { return m_SessionRecord.dwCPUValue; }
            set { m_SessionRecord.dwCPUValue = value; }
        }
        /// <summary>
        /// N0 adds the culture's group separators and no decimals, so 1234567 becomes "1,234,567
        /// ms" in an English culture.
        /// </summary>
        public string CPUDisplayValue
        {
            get
            {
                UInt64 dwCPUValue = CPUValue;
                return String.Format("{0:N0} ms", dwCPUValue);
            }
        }
        public uint DiskIOValue
        {
            get { return m_SessionRecord.dwDiskIOValue; }
            set { m_SessionRecord.dwDiskIOValue = value; }
        }
        public string DiskIODisplayValue
        {
            get
            {
                return String.Format("{0:N0} Accesses", DiskIOValue);
            }
        }

        /// <summary>
        /// Holds the memory percentage while UsePercentDisplay is on; otherwise the record's
        /// dwMemoryValue holds the amount.
        /// </summary>
        double dmemoryValue = 0;
        /// <summary>
        /// The two stores are independent, so a value set in one mode is not seen after switching
        /// modes; in byte mode the setter truncates, storing 1500.9 as 1500.
        /// </summary>
        public double MemoryValue
        {
            get
            {
                if (bUsePercentDisplay)
                {
                    return dmemoryValue;
                }
                else
                {
                    return m_SessionRecord.dwMemoryValue;
                }
            }
            set
            {
                if (bUsePercentDisplay)
                {
                    dmemoryValue = value;
                }
                else
                {
                    m_SessionRecord.dwMemoryValue = (uint) value;
                }
            }
        }

        public string MemoryDisplayValue
        {
            get
            {
				double dValue = 0;
				string sUnitType = "";
				// Divides by 1,048,576. Example: 2,147,483,648 gives 2048, and 2048 / 1024 = 2,
				// shown as "2 GB"; 524,288,000 gives 500, below 1024, shown as "500 MB". Below
				// 1,048,576, dTemp2 comes out the same and is also below 1, so the raw MemoryValue
				// is shown with the "KB" label: 4096 shows "4,096 KB".
				double dTemp = (double)(this.MemoryValue / 1048576);
                if (dTemp >= 1)
				{
					//Convert to GB
					double dTempGB = dTemp / 1024;
					if (dTempGB >= 1)
					{
						sUnitType = "GB";
						dValue = dTempGB;
					}
					else
					{
						sUnitType = "MB";
						dValue = dTemp;
					}
				}
				else
				{
                    double dTemp2 = this.MemoryValue / 1048576;
					if (dTemp2 >= 1)
					{
						sUnitType = "Bytes";
                        dValue = dTemp2;
					}
					else
					{
						sUnitType = "KB";
                        dValue = (double)this.MemoryValue;
					}
				}
                return string.Format("{0:N0} {1}", dValue, sUnitType);
            }
        }

        /// <summary>
        /// dwSystemLoad 1, 2 and 3 map to low, medium and high; 0 and anything above 3 give
        /// unknown.
        /// </summary>
        public string SystemLoad
        {
            get
            {
                switch (m_SessionRecord.dwSystemLoad)
                {
                    case 1:
                        return Globals.GetString("IDS_LOW");
                    case 2:
                        return Globals.GetString("IDS_MEDIUM");
                    case 3:
                        return Globals.GetString("IDS_HIGH");
                    default:
                        return Globals.GetString("IDS_UNKNOWN");
                }
            }
        }

        public string ProcessName
        {
            get { return m_SessionRecord.strProcessName; }
            set { m_SessionRecord.strProcessName = value; }
        }

        public string ServiceName
        {
            get { return m_SessionRecord.strServiceName; }
            set { m_SessionRecord.strServiceName = value; }
        }

        public string Path
        {
            get { return m_SessionRecord.strPath; }
            set {  m_SessionRecord.strPath = value; }
        }

        public string Arguments
        {
            get { return m_SessionRecord.strArguments; }
            set {  m_SessionRecord.strArguments = value; }
        }

        /// <summary>
        /// When Globals.FixFilePath yields the localized unknown text, that text is returned as the
        /// publisher; otherwise the company name is read from the file's version resource on every
        /// call.
        /// </summary>
        public string Publisher
        {
            get
            {
                string strPath = Globals.FixFilePath(this.Path);
                if(strPath != Globals.GetString("IDS_UNKNOWN"))
                {
                    System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(strPath);
                    return versionInfo.CompanyName;
                }
                else
                {
                    return strPath;
                }
            }
        }

        #endregion

        string m_FormattedValue;
        /// <summary>
        /// Always uses the plain count formats, whatever UsePercentDisplay says; a SortType other
        /// than CPU, disk or memory gives the unknown text.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                switch (this.SortType)
                {
                    case SORT_VALUE_TYPE.SVT_CPU:
                        return this.CPUDisplayValue;
                    case SORT_VALUE_TYPE.SVT_DISK:
                        return this.DiskIODisplayValue;
                    case SORT_VALUE_TYPE.SVT_MEMORY:
                        return this.MemoryDisplayValue;
                }
                return Globals.GetString("IDS_UNKNOWN");
            }
            set
            {
                m_FormattedValue = "";
            }
        }

        /// <summary>
        /// Like FormattedValue but honouring UsePercentDisplay: CPU shows PercentCPUUsage with two
        /// decimals (12.5 becomes "12.50%"), disk shows the combined byte rate, memory shows
        /// MemoryValue as a percentage.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                switch (this.SortType)
                {
                    case SORT_VALUE_TYPE.SVT_CPU:
                        if (bUsePercentDisplay)
                            return String.Format("{0:0.00}%", PercentCPUUsage);
                        else
                            return CPUDisplayValue;
                    case SORT_VALUE_TYPE.SVT_DISK:
                        if (bUsePercentDisplay)
                        {
                            double dIOValue = 0;
                            string sUnitType = "Bps";
                            // The read and write rates are added, then divided by 1024 at each
                            // step while the result stays above 1. For example, 3,000,000 becomes
                            // 2929.69 KBps and then 2.86 MBps, and 500 stays 500.00 Bps.
                            double dTemp = m_ReadBytesPerSec + m_WriteBytesPerSec;
                            // Each threshold is strictly above 1, so exactly 1 shows "1.00 Bps"
                            // and exactly 1024 stays "1024.00 Bps", since 1024 / 1024 is not above
                            // 1.
                            if (dTemp > 1)
                            {
                                dIOValue = dTemp;
                                //Convert to KBytes
                                dTemp = dTemp / 1024;
                                if (dTemp > 1)
                                {
                                    sUnitType = "KBps";
                                    dIOValue = dTemp;
                                    dTemp = dTemp / 1024;
                                    if (dTemp >1)
                                    {
                                        sUnitType = "MBps";
                                        dIOValue = dTemp;
                                    }
                                }
                            }
                            else
                            {
                                dIOValue = dTemp;
                                // It's less than Kb
                            }
                            return String.Format("{0:0.00} {1}", dIOValue, sUnitType);
                        }
                        else
                            return DiskIODisplayValue;
                    case SORT_VALUE_TYPE.SVT_MEMORY:
                        if (bUsePercentDisplay)
                            return String.Format("{0:0.00}%", MemoryValue);
                        else
                            return MemoryDisplayValue;
                }
                return Globals.GetString("IDS_UNKNOWN");
            }
        }

        /// <summary>
        /// Compares the localized recommendation text against each resource string in turn, so the
        /// order of the checks decides the icon if two resources share the same text; anything
        /// unmatched gets index 4.
        /// </summary>
        public object ImageSource
        {
            get {
               if (ProcessRecommendation == Globals.GetString("IDS_UNNECESSARY"))
                {
                    return g_Bitmaps[0];
                }
                else if (ProcessRecommendation == Globals.GetString("IDS_NECESSARY"))
                {
                    return g_Bitmaps[1];
                }
                else if(ProcessRecommendation == Globals.GetString("IDS_USER_CHOICE"))
                {
                    return g_Bitmaps[2];
                }
                else if(ProcessRecommendation == Globals.GetString("IDS_NOT_RECOMMENDED"))
                {
                    return g_Bitmaps[3];
                }

                return g_Bitmaps[4];
            }
        }
        
        /// <summary>
        /// Runs from each constructor and overwrites the shared array every time. A
        /// FileFormatException stops loading at the failing icon; earlier entries keep their new
        /// frames and later ones keep what they held before, null on the first load.
        /// </summary>
        void LoadImages()
        {
            BELVIVEL.Common.ImageUtilities iu = new BELVIVEL.Common.ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);

            try
            {
                g_Bitmaps[0] = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/rating-not-required_16.ico", 16, 16, 32);
                g_Bitmaps[1] = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/rating-ok_16.ico", 16, 16, 32);
                g_Bitmaps[2] = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/rating-user_choice_16.ico", 16, 16, 32);
                g_Bitmaps[3] = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/rating-not_recommended_16.ico", 16, 16, 32);
                g_Bitmaps[4] = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/rating-unknown_16.ico", 16, 16, 32);
            }
            catch(System.IO.FileFormatException)
            {
                // NOT logging here, since an exception here will slow down the app to a halt
            }
        }


        public uint Pid
        {
            get
            {
                return m_SessionRecord.dwPid;
            }
        }

        private bool m_bHasExited;
        public bool HasExited
        {
            get
            {
                return m_bHasExited;
            }
            set
            {
                m_bHasExited = value;
                NotifyPropertyChanged("HasExited");
            }
        }

        private DateTime m_TerminationDate;
        public DateTime TerminationDate
        {
            get
            {
                return m_TerminationDate;
            }
            set
            {
                m_TerminationDate = value;
            }
        }

        /// <summary>
        /// Asks the PMDataManager singleton for the largest amount of the current metric in this
        /// item's display state; any SortType other than CPU or memory uses the disk query.
        /// </summary>
        public UInt64 HighestUtilization
        {
            get
            {
                if (this.SortType == SORT_VALUE_TYPE.SVT_CPU)
                {
                    return PCAnalyzerUI.Classes.PMDataManager.Instance().HighestCPUAmount((uint)m_DisplayState);
                }
                else if (this.SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                {
                    return PCAnalyzerUI.Classes.PMDataManager.Instance().HighestMemoryAmount((uint)m_DisplayState);
                }
                else
                {
                    return PCAnalyzerUI.Classes.PMDataManager.Instance().HighestDiskIOAmount((uint)m_DisplayState);
                }
            }
        }

        /// <summary>
        /// Memory is truncated to an integer here, so in percent mode 42.7 becomes 42.
        /// </summary>
        public UInt64 SortTypeValue
        {
            get
            {
                if (this.SortType == SORT_VALUE_TYPE.SVT_CPU)
                {
                    return this.CPUValue;
                }
                else if (this.SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                {
                    return (UInt64)this.MemoryValue;
                }
                else
                {
                    return this.DiskIOValue;
                }
            }
        }

        public string ValueColumnHeader
        {
            get
            {
                if (this.SortType == SORT_VALUE_TYPE.SVT_CPU)
                    return Globals.GetString("IDS_CPU_USAGE");
                else if (this.SortType == SORT_VALUE_TYPE.SVT_MEMORY)
                    return Globals.GetString("IDS_MEMORY_USAGE");
                else
                    return Globals.GetString("IDS_DISKIO_USAGE");
            }
        }

        /// <summary>
        /// Caches the first icon it builds. An unknown path caches the embedded about.ico instead;
        /// when SHGetFileInfo gives no icon handle the getter returns null without caching, so the
        /// shell is asked again on the next read.
        /// </summary>
        public Object ProcessIcon
        {
            get
            {
                if (m_ProcessIcon == null)
                {
                    string strPath = Globals.FixFilePath(this.Path);
                    if(strPath != Globals.GetString("IDS_UNKNOWN"))
                    {
                        BELVIVEL.Common.WinAPI.SHFILEINFO shinfo = new BELVIVEL.Common.WinAPI.SHFILEINFO();
                        BELVIVEL.Common.WinAPI.SHGetFileInfo(strPath, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),
                            (uint)(BELVIVEL.Common.WinAPI.FileInfoFlags.SHGFI_ICON | BELVIVEL.Common.WinAPI.FileInfoFlags.SHGFI_SMALLICON));

                        if(shinfo.hIcon == IntPtr.Zero)
                            return null;

                        System.Drawing.Icon sysIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon);
                        if (sysIcon != null)
                        {
                            MemoryStream strmBmp = new MemoryStream();
                            System.Drawing.Bitmap bmp = sysIcon.ToBitmap();
                            bmp.Save(strmBmp, System.Drawing.Imaging.ImageFormat.Png);
                            bmp.Dispose();
                            // The HICON returned by SHGetFileInfo belongs to the caller.
                            BELVIVEL.Common.WinAPI.DestroyIcon(shinfo.hIcon);
                            // Saving left the stream at its end; rewinding lets BitmapFrame.Create
                            // read the PNG from its start.
                            strmBmp.Position = 0;
                            m_ProcessIcon = BitmapFrame.Create(strmBmp);
                            return m_ProcessIcon;
                        }
                    }

                    BELVIVEL.Common.ImageUtilities iu = new BELVIVEL.Common.ImageUtilities(System.Reflection.Assembly.GetExecutingAssembly(), true);
                    m_ProcessIcon = iu.Load<System.Drawing.Icon, System.Windows.Media.Imaging.BitmapFrame>("Resources/about.ico", 16, 16, 32);
                    return m_ProcessIcon;
                }

                return m_ProcessIcon;
            }
        }

        private double m_percentCPUUsage;
        public double PercentCPUUsage
        {
            get { return m_percentCPUUsage; }
            set
            {
                // Raises PropertyChanged only when the value really differs, so repeated identical
                // updates do not refresh bindings.
                if (m_percentCPUUsage != value)
                {
                    m_percentCPUUsage = value;
                    NotifyPropertyChanged("PercentCPUUsage");
                }
            }
        }
		
        /// <summary>
        /// Together with WriteBytesPerSec this feeds DisplayValue's disk rate and IOBytesPerSec;
        /// setting either raises no notification.
        /// </summary>
        double m_ReadBytesPerSec;
        public double ReadBytesPerSec
        {
            get { return m_ReadBytesPerSec; }
            set { m_ReadBytesPerSec = value; }
        }
		
        double m_WriteBytesPerSec;
        public double WriteBytesPerSec
        {
            get { return m_WriteBytesPerSec; }
            set { m_WriteBytesPerSec = value; }
        }

        public double IOBytesPerSec
        {
            get { return (m_ReadBytesPerSec + m_WriteBytesPerSec); }
        }
    }
}

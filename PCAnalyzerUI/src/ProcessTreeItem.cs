/*
 * Wraps a MonitoredProcess as a node of a process tree for data binding. It exposes the process's
 * identifiers, times and CPU share along with text and an icon looked up from outside sources. The
 * constructor resolves a software-information XML element by command line, then by name, and
 * builds an unknown entry when both fail. Publisher and ProcessIcon read the executable file on
 * each access, and children are attached through Add. Within this class, only the CPUPercent
 * setter raises PropertyChanged.
 */
#region Using directives

using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using ProcessDBDataLayer.DatabaseSQLite;
using BELVIVEL.Common;

#endregion

namespace PCAnalyzerUI
{
    class ProcessTreeItem : System.ComponentModel.INotifyPropertyChanged
    {
        private List<ProcessTreeItem> m_ChildProcesses = new List<ProcessTreeItem>();
        private MonitoredProcess m_MonitoredProcess;
        /// <summary>
        /// Holds name, status, command, description and source data; it is never null after the
        /// constructor.
        /// </summary>
        private XElement m_xelmAppicationInfo;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        internal void NotifyPropertyChanged(string i_strPropName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(i_strPropName));
            }
        }

        /// <summary>
        /// -1 means not yet loaded; the getter replaces it with the monitored process's value on
        /// first read.
        /// </summary>
        private long? m_CPUPercent = -1;

        public ProcessTreeItem(MonitoredProcess i_MonitoredProcess)
        {
            m_MonitoredProcess = i_MonitoredProcess;

            m_xelmAppicationInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(i_MonitoredProcess.CommandLine);
            if (m_xelmAppicationInfo == null)
            {
                // Unable to find commandline; Try the executable path
                m_xelmAppicationInfo = ExternalSoftwareInformation.Instance.SoftwareInformation(i_MonitoredProcess.Name);
            }

            if (m_xelmAppicationInfo == null)
            {
                // We don't know this application; Use Unknown.
                string temp = Globals.GetString("IDS_UNKNOWN");
                m_xelmAppicationInfo = new XElement("info");
                m_xelmAppicationInfo.Add(new XElement("name", temp));
                m_xelmAppicationInfo.Add(new XElement("status", temp));
                m_xelmAppicationInfo.Add(new XElement("command", temp));
                m_xelmAppicationInfo.Add(new XElement("description", temp));
                m_xelmAppicationInfo.Add(new XElement("source", temp));
            }
        }

        public void Add(ProcessTreeItem i_Item)
        {
            m_ChildProcesses.Add(i_Item);
        }

        public string ProcessName
        {
            get { return m_MonitoredProcess.Name; }
        }

        public long? ProcessId
        {
            get { return m_MonitoredProcess.ProcessId; }
        }

        public long? ParentProcessId
        {
            get { return m_MonitoredProcess.ParentProcessId; }
        }

        public long? UserModeTime
        {
            get { return m_MonitoredProcess.UserModeTime; }
        }

        public long? CPUPercent
        {
            get
            {
                // Loads only while the value is still -1: a null result stays null and is not
                // fetched again, while a loaded -1 is fetched again on the next read. Once the
                // setter stores a value, that value is returned instead.
                if (m_CPUPercent == -1 && null != m_CPUPercent)
                {
                    m_CPUPercent = m_MonitoredProcess.CPUPercent;
                }

                return m_CPUPercent;
            }
            set
            {
                // Notification fires only on an actual change, so setting 42 twice raises one
                // event.
                if (value != m_CPUPercent)
                {
                    m_CPUPercent = value;
                    NotifyPropertyChanged("CPUPercent");
                }
            }
        }

        public string ProcessBriefDescription
        {
            // Reads the name child of the resolved element, which the unknown entry built in the
            // constructor always has.
            get { return m_xelmAppicationInfo.Element("name").Value; }
        }

        public string Publisher
        {
            get 
            {
                // The executable path may start with a blank space; this will cause
                // problems when trying to find the file so fix it here
                string strExecutablePath = m_MonitoredProcess.ExecutablePath;
                // Only one leading space is removed, so a path beginning with two spaces keeps
                // one.
                if (strExecutablePath.Length > 0 && strExecutablePath[0] == ' ')
                {
                    strExecutablePath = strExecutablePath.Remove(0, 1);
                }

                string strCompanyName = "";
                if (File.Exists(strExecutablePath))
                {
                    FileVersionInfo fv = FileVersionInfo.GetVersionInfo(strExecutablePath);
                    strCompanyName = fv.CompanyName;
                }

                // A missing file leaves the company name empty, which gives the localized unknown
                // text.
                if (strCompanyName != "")
                {
                    return (strCompanyName);
                }
                else
                {
                    // The company name was undefined; Display "Unknown" in the list view instead.
                    return (Globals.GetString("IDS_UNKNOWN")); 
                }
            }
        }

        public object ProcessIcon
        {
            get
            {
                // The icon is extracted again on every read, with no caching.
                if (File.Exists(m_MonitoredProcess.ExecutablePath))
                {
                    Icon appIcon = Icon.ExtractAssociatedIcon(m_MonitoredProcess.ExecutablePath);

                    if (appIcon != null)
                    {
                        // The icon is encoded as PNG into memory and the stream is rewound to 0 so
                        // BitmapFrame reads from its start; the bitmap and icon are disposed once
                        // the bytes are written.
                        MemoryStream imageStream = new MemoryStream();

                        Bitmap appAsBitmap = appIcon.ToBitmap();

                        appAsBitmap.Save(imageStream, ImageFormat.Png);
                        appAsBitmap.Dispose();
                        appIcon.Dispose();
                        imageStream.Position = 0;

                        return (BitmapFrame.Create(imageStream));
                    }
                }

                // When the file is missing or has no associated icon, the embedded
                // ShellDefault.ico resource is loaded instead.
                ImageUtilities iu = new ImageUtilities(Assembly.GetExecutingAssembly(), true);
                return iu.Load<Icon, BitmapFrame>("Resources/ShellDefault.ico", 16, 16, 32);
            }
        }

        /// <summary>
        /// Returns the live list, so callers see items added later through Add.
        /// </summary>
        public List<ProcessTreeItem> Children
        {
            get { return m_ChildProcesses; }
        }
    }
}

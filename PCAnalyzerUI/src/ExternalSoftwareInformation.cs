using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Known-software data read from SoftwareInformation.xml beside this assembly. Each entry is
    /// &lt;info&gt;&lt;name/&gt;&lt;status&gt;N|Y|X|U&lt;/status&gt;&lt;command/&gt;&lt;description/&gt;&lt;source/&gt;&lt;/info&gt;.
    /// </summary>
    public class ExternalSoftwareInformation
    {
        static ExternalSoftwareInformation m_Instance;
        readonly XElement[] m_Entries;

        ExternalSoftwareInformation(string i_strFile)
        {
            m_Entries = File.Exists(i_strFile) ? XDocument.Load(i_strFile).Root.Elements("info").ToArray() : new XElement[0];
        }

        public static ExternalSoftwareInformation Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ExternalSoftwareInformation(Path.Combine(Path.GetDirectoryName(typeof(ExternalSoftwareInformation).Assembly.Location), "SoftwareInformation.xml"));
                return m_Instance;
            }
        }

        /// <summary>
        /// Finds the entry whose command is the given command line; failing that, the entry whose
        /// command is the given line's executable name. Null when neither is known.
        /// </summary>
        public XElement SoftwareInformation(string i_strCommand)
        {
            if (String.IsNullOrEmpty(i_strCommand))
                return null;

            string strCommand = i_strCommand.Trim();
            XElement info = m_Entries.FirstOrDefault(e => String.Equals((string)e.Element("command"), strCommand, StringComparison.OrdinalIgnoreCase));
            if (info != null)
                return info;

            string strExe = strCommand.StartsWith("\"") ? strCommand.Substring(1).Split('"')[0] : strCommand.Split(' ')[0];
            strExe = strExe.Substring(strExe.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            return m_Entries.FirstOrDefault(e => String.Equals((string)e.Element("command"), strExe, StringComparison.OrdinalIgnoreCase));
        }
    }
}

using System.Collections.Generic;
using ProcessDBDataLayer.DatabaseSQLite;

namespace PCAnalyzerUI
{
    /// <summary>
    /// Hands the process monitor database's data to the pages, through the shared engine.
    /// </summary>
    public class DBDataManager
    {
        static DBDataManager m_Instance;

        public static DBDataManager Instance()
        {
            if (m_Instance == null)
                m_Instance = new DBDataManager();
            return m_Instance;
        }

        public List<MonitoredProcess> GetCurrentProcesses()
        {
            return Globals.DBEngine().GetCurrentProcesses();
        }
    }
}

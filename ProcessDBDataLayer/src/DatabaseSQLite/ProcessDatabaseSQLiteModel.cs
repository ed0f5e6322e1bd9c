/*
 * Builds an Entity Framework ObjectContext over the process monitor's SQLite file, with four plain
 * entity classes for sessions, process samples, processor stats and problem processes. The static
 * constructor registers the SQLite provider with Entity Framework before any instance exists. The
 * instance constructor adds isolation-level mapping to the provider connection string. Each entity
 * set is created on first access and then reused.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;

namespace ProcessDBDataLayer.DatabaseSQLite
{
    /// <summary>
    /// Entity Framework context over the process monitor's SQLite database (ProcessDatabaseSQLite.db).
    /// The mapping is embedded as DatabaseSQLite.ProcessDatabaseSQLiteModel.csdl/.ssdl/.msl.
    /// </summary>
    public class ProcessDatabaseSQLiteModel : ObjectContext
    {
        /// <summary>
        /// Registers both the ADO.NET factory of System.Data.SQLite and its EF6 provider services
        /// under the invariant name "System.Data.SQLite", which the store mapping names as its
        /// provider.
        /// </summary>
        class SQLiteConfiguration : DbConfiguration
        {
            public SQLiteConfiguration()
            {
                SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
                // The EF6 factory is asked, as an IServiceProvider, for its DbProviderServices,
                // and the result is cast to that type.
                SetProviderServices("System.Data.SQLite", (DbProviderServices)((IServiceProvider)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices)));
            }
        }

        /// <summary>
        /// Runs once, before the first instance is built, so the SQLite configuration is in place
        /// before the base constructor needs a provider.
        /// </summary>
        static ProcessDatabaseSQLiteModel()
        {
            DbConfiguration.SetConfiguration(new SQLiteConfiguration());
        }

        ObjectSet<MonitorSession> m_MonitorSessions;
        ObjectSet<MonitoredProcess> m_MonitoredProcesses;
        ObjectSet<ProcessorStat> m_ProcessorStats;
        ObjectSet<ProblemProcess> m_ProblemProcesses;

        /// <summary>
        /// connectionString must be an entity connection string, with metadata, provider and
        /// provider connection string. "ProcessDatabaseSQLiteModel" is the default container name
        /// used to resolve the entity set names.
        /// </summary>
        public ProcessDatabaseSQLiteModel(string connectionString)
            : base(MapIsolationLevels(connectionString), "ProcessDatabaseSQLiteModel")
        {
            // With lazy loading off, reading a property never fetches more data; queries return
            // only what they ask for.
            ContextOptions.LazyLoadingEnabled = false;
        }

        // ReadUncommitted transaction scopes need the provider to map isolation levels.
        static string MapIsolationLevels(string connectionString)
        {
            EntityConnectionStringBuilder builder = new EntityConnectionStringBuilder(connectionString);
            // Example: the provider string "data source=x.db" becomes "data
            // source=x.db;flags=Default, MapIsolationLevels". With this flag the provider maps
            // isolation levels it does not support to one it does, instead of rejecting them.
            builder.ProviderConnectionString += ";flags=Default, MapIsolationLevels";
            return builder.ToString();
        }

        public ObjectSet<MonitorSession> MonitorSessions
        {
            // The set is created on the first get and cached in its field, so repeated access
            // returns the same ObjectSet; the string is the entity set name in the container. The
            // other three sets follow the same pattern.
            get { return m_MonitorSessions ?? (m_MonitorSessions = CreateObjectSet<MonitorSession>("MonitorSessions")); }
        }

        public ObjectSet<MonitoredProcess> MonitoredProcesses
        {
            get { return m_MonitoredProcesses ?? (m_MonitoredProcesses = CreateObjectSet<MonitoredProcess>("MonitoredProcesses")); }
        }

        public ObjectSet<ProcessorStat> ProcessorStats
        {
            get { return m_ProcessorStats ?? (m_ProcessorStats = CreateObjectSet<ProcessorStat>("ProcessorStats")); }
        }

        public ObjectSet<ProblemProcess> ProblemProcesses
        {
            get { return m_ProblemProcesses ?? (m_ProblemProcesses = CreateObjectSet<ProblemProcess>("ProblemProcesses")); }
        }
    }

    /// <summary>
    /// Entity classes filled by the embedded mapping; the nullable properties are columns that may
    /// hold NULL.
    /// </summary>
    public class MonitorSession
    {
        public long Id { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// One process sample. SessionId relates it to a MonitorSession's Id only by value, since there
    /// is no navigation property.
    /// </summary>
    public class MonitoredProcess
    {
        public long Id { get; set; }
        public long SessionId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Name { get; set; }
        public string CommandLine { get; set; }
        public string ExecutablePath { get; set; }
        public DateTime? CreationDate { get; set; }
        public long? ProcessId { get; set; }
        public long? ParentProcessId { get; set; }
        public long? KernelModeTime { get; set; }
        public long? UserModeTime { get; set; }
        public long? WorkingSetSize { get; set; }
        public long? PageFileUsage { get; set; }
        public long? ReadOperationCount { get; set; }
        public long? WriteOperationCount { get; set; }
        public long? ReadTransferCount { get; set; }
        public long? WriteTransferCount { get; set; }
        public long? CPUPercent { get; set; }
    }

    public class ProcessorStat
    {
        public long Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public long? PercentUserTime { get; set; }
        public long? PercentPrivilegedTime { get; set; }
    }

    public class ProblemProcess
    {
        public long Id { get; set; }
        public long? ProcessId { get; set; }
        public bool Ignore { get; set; }
    }
}

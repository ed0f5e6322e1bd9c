-- Tables of ProcessDatabaseSQLite.db, the process monitor service's database (ProcessDatabaseSQLiteModel.ssdl).
CREATE TABLE [MonitorSession] (
    [Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TimeStamp] datetime NOT NULL
);

CREATE TABLE [MonitoredProcess] (
    [Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [SessionId] integer NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [Name] nvarchar,
    [CommandLine] nvarchar,
    [ExecutablePath] nvarchar,
    [CreationDate] datetime,
    [ProcessId] integer,
    [ParentProcessId] integer,
    [KernelModeTime] integer,
    [UserModeTime] integer,
    [WorkingSetSize] integer,
    [PageFileUsage] integer,
    [ReadOperationCount] integer,
    [WriteOperationCount] integer,
    [ReadTransferCount] integer,
    [WriteTransferCount] integer,
    [CPUPercent] integer
);

CREATE TABLE [ProcessorStat] (
    [Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [PercentUserTime] integer,
    [PercentPrivilegedTime] integer
);

CREATE TABLE [ProblemProcess] (
    [Id] integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    [ProcessId] integer,
    [Ignore] bit NOT NULL
);

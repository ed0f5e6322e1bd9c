/*
 * Tests PCAnalyzerEngine against a real SQLite file, DBTriggerUtils against the machine settings
 * store, and helpers of PCAnalyzerUI. Database tests run inside AppDataDomain, which copies the
 * test binaries to a temp bin folder with a Product.cfg pointing AppDataPath at a temp data
 * folder. Each xUnit test passes the name of a private static body, which RemoteTest invokes by
 * reflection in that domain, and failures come back as text. Each body first copies the shipped
 * empty database over any earlier one. FixedPlaceFile sets an existing settings file aside and
 * restores it, removing only the folders it created.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using BELVIVEL.Common;
using PCAnalyzerEngine.Classes;
using ProcessDBDataLayer.DatabaseSQLite;
using Xunit;

namespace PCAnalyzerTests
{
    /// <summary>
    /// The SQLite package ships SQLite.Interop for x64 (and x86 on Windows) only: on other
    /// processors (arm64) the database tests are skipped.
    /// </summary>
    sealed class DatabaseFactAttribute : FactAttribute
    {
        /// <summary>
        /// Setting Skip in the constructor makes xUnit report every test using this attribute as
        /// skipped. Tests run on X64 anywhere and on X86 only on Windows.
        /// </summary>
        public DatabaseFactAttribute()
        {
            Architecture arch = RuntimeInformation.ProcessArchitecture;
            if (arch != Architecture.X64 && !(arch == Architecture.X86 && RuntimeInformation.IsOSPlatform(OSPlatform.Windows)))
                Skip = "no SQLite.Interop build for " + arch;
        }
    }

    /// <summary>
    /// A file the code under test can only write at a fixed place (the machine-scope settings
    /// store): what was there is restored afterwards, what the test made is removed.
    /// </summary>
    sealed class FixedPlaceFile : IDisposable
    {
        /// <summary>
        /// m_strBackup stays null when no file was there. m_strCreatedDir stays null when the
        /// folder already existed, and otherwise names the topmost folder this class created.
        /// </summary>
        readonly string m_strPath, m_strBackup;
        readonly string m_strCreatedDir;

        public FixedPlaceFile(string i_strPath)
        {
            m_strPath = i_strPath;
            string dir = Path.GetDirectoryName(i_strPath);
            if (!Directory.Exists(dir))
            {
                m_strCreatedDir = dir;
                // Walks up to the topmost missing ancestor: for a/PropMgr/PCAnalyzer.stg with only
                // a existing, it stops at a/PropMgr.
                while (!Directory.Exists(Path.GetDirectoryName(m_strCreatedDir)))
                    m_strCreatedDir = Path.GetDirectoryName(m_strCreatedDir);
                Directory.CreateDirectory(dir);
            }
            if (File.Exists(i_strPath))
            {
                m_strBackup = Path.Combine(Path.GetTempPath(), "PCAnalyzerTests_" + Guid.NewGuid().ToString("N"));
                // Moving the file aside lets the test start as if nothing had been stored.
                File.Move(i_strPath, m_strBackup);
            }
        }

        public void Dispose()
        {
            // Whatever the test left is deleted before the backup returns, since File.Move does
            // not overwrite an existing target.
            if (File.Exists(m_strPath))
                File.Delete(m_strPath);
            if (m_strBackup != null)
                File.Move(m_strBackup, m_strPath);
            // Folders this made are removed only when nothing else was put in them meanwhile.
            for (string dir = Path.GetDirectoryName(m_strPath); m_strCreatedDir != null && dir.StartsWith(m_strCreatedDir); dir = Path.GetDirectoryName(dir))
            {
                // Directory.Delete without recursion throws IOException on a non-empty folder,
                // which ends the walk. With a/PropMgr created, the walk deletes a/PropMgr and then
                // stops at a, which is not under it.
                try { Directory.Delete(dir); } catch (IOException) { break; }
            }
        }
    }

    /// <summary>
    /// An AppDomain over a copy of the test folder whose Product.cfg (read by WPFCommon Config beside
    /// WPFCommon.dll) puts Config.AppDataPath, where the engine opens its database, in a temporary
    /// folder. Test bodies run there by name.
    /// </summary>
    public sealed class AppDataDomain : IDisposable
    {
        readonly string m_strDir = Path.Combine(Path.GetTempPath(), "PCAnalyzerTests_" + Guid.NewGuid().ToString("N"));
        readonly AppDomain m_Domain;

        /// <summary>
        /// Copies every file under the base directory, keeping subfolders such as DatabaseSQLite,
        /// because the new domain loads its assemblies and data from bin.
        /// </summary>
        public AppDataDomain()
        {
            string bin = Path.Combine(m_strDir, "bin");
            // Trailing separators are trimmed so that the remainder taken below starts with one:
            // base /x/bin/ and file /x/bin/a.dll give /a.dll.
            string source = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = bin + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Written after the copy, so it replaces any Product.cfg copied with the binaries;
            // only AppDataPath is set.
            File.WriteAllLines(Path.Combine(bin, "Product.cfg"), new[] { "[Config]", "AppDataPath=" + Path.Combine(m_strDir, "data") });
            // ApplicationBase makes the domain resolve assemblies, and WPFCommon find Product.cfg,
            // in bin.
            m_Domain = AppDomain.CreateDomain("PCAnalyzerTests", null, new AppDomainSetup { ApplicationBase = bin });
        }

        public void Run(string i_strTest)
        {
            // DoCallBack serializes the RemoteTest instance into the domain and runs Run there.
            // The outcome comes back as the string stored under "error", where null means the body
            // passed.
            m_Domain.DoCallBack(new RemoteTest { Name = i_strTest }.Run);
            string error = (string)m_Domain.GetData("error");
            if (error != null)
                throw new Xunit.Sdk.XunitException(error);
        }

        public void Dispose()
        {
            // The domain is unloaded before its folder is deleted, so nothing in it still uses the
            // copied files.
            AppDomain.Unload(m_Domain);
            Directory.Delete(m_strDir, true);
        }

        [Serializable]
        class RemoteTest
        {
            public string Name;

            public void Run()
            {
                // All tests of the class share this domain, so a previous failure is cleared
                // first.
                AppDomain.CurrentDomain.SetData("error", null);
                try
                {
                    // Invoke wraps any exception from the body, failed assertions included, in
                    // TargetInvocationException. Only non-public static methods of
                    // PCAnalyzerEngineTests can be named.
                    typeof(PCAnalyzerEngineTests).GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    // ToString keeps the assertion message and stack trace as plain text, which
                    // Run turns into an XunitException.
                    AppDomain.CurrentDomain.SetData("error", e.InnerException.ToString());
                }
            }
        }
    }

    /// <summary>
    /// IClassFixture shares one AppDataDomain, and so one database path, among all tests of the
    /// class.
    /// </summary>
    public class PCAnalyzerEngineTests : IClassFixture<AppDataDomain>
    {
        readonly AppDataDomain m_Domain;

        public PCAnalyzerEngineTests(AppDataDomain i_Domain)
        {
            m_Domain = i_Domain;
        }

        /// <summary>
        /// The empty database ProcessDBDataLayer ships (and EltaLinClasses copies to AppData), put where the
        /// engine reads it, and a context to seed it through.
        /// </summary>
        static ProcessDatabaseSQLiteModel FreshDatabase()
        {
            // Config.AppDataPath is read inside the domain, so it is the temp data folder set in
            // Product.cfg.
            string path = Path.Combine(Config.AppDataPath, "ProcessDatabaseSQLite.db");
            Directory.CreateDirectory(Config.AppDataPath);
            // Overwrite is on, so each body replaces whatever an earlier test in the same domain
            // left.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseSQLite", "ProcessDatabaseSQLite.db"), path, true);
            return new ProcessDatabaseSQLiteModel("metadata=res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.csdl|res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.ssdl|res://*/DatabaseSQLite.ProcessDatabaseSQLiteModel.msl;" +
                "provider=System.Data.SQLite;provider connection string=\"data source=" + path + "\"");
        }

        static MonitoredProcess Process(long session, long pid, DateTime stamp, string name = "app.exe")
        {
            return new MonitoredProcess { SessionId = session, ProcessId = pid, TimeStamp = stamp, Name = name, KernelModeTime = 1, WorkingSetSize = 1 };
        }

        [DatabaseFact]
        public void CurrentProcessesComeFromTheSessionTwoBeforeTheLast()
        {
            m_Domain.Run(nameof(CurrentProcesses));
        }

        static void CurrentProcesses()
        {
            using (ProcessDatabaseSQLiteModel db = FreshDatabase())
            {
                PCAnalyzerEngine.Classes.PCAnalyzerEngine engine = new PCAnalyzerEngine.Classes.PCAnalyzerEngine();
                Assert.Empty(engine.GetCurrentProcesses());	// no session at all

                DateTime now = DateTime.UtcNow;
                // The four sessions are taken to receive ids 1 to 4, matching the session numbers
                // of the processes below.
                for (int i = 0; i < 4; i++)
                    db.MonitorSessions.AddObject(new MonitorSession { TimeStamp = now });
                db.MonitoredProcesses.AddObject(Process(2, 10, now, "a.exe"));
                db.MonitoredProcesses.AddObject(Process(2, 11, now, "b.exe"));
                db.MonitoredProcesses.AddObject(Process(3, 12, now, "c.exe"));
                db.MonitoredProcesses.AddObject(Process(4, 13, now, "d.exe"));
                db.SaveChanges();

                // Last session is 4: the engine reads session 2, the last one surely complete.
                Assert.Equal(new long?[] { 10, 11 }, engine.GetCurrentProcesses().Select(p => p.ProcessId).OrderBy(p => p));

                // A monitor that stopped more than two minutes ago has no current processes.
                foreach (MonitorSession s in db.MonitorSessions)
                    s.TimeStamp = now.AddMinutes(-5);
                db.SaveChanges();
                // A new engine is asked, and the test expects an empty result even though process
                // rows exist.
                Assert.Empty(new PCAnalyzerEngine.Classes.PCAnalyzerEngine().GetCurrentProcesses());
            }
        }

        [DatabaseFact]
        public void RecentCpuUsageIsSortedAndLimitedToTheTimeframe()
        {
            m_Domain.Run(nameof(RecentCpuUsage));
        }

        static void RecentCpuUsage()
        {
            using (ProcessDatabaseSQLiteModel db = FreshDatabase())
            {
                PCAnalyzerEngine.Classes.PCAnalyzerEngine engine = new PCAnalyzerEngine.Classes.PCAnalyzerEngine();
                Assert.Empty(engine.GetRecentCpuUsage(2));	// empty table gives an empty list, which CpuUsageChart.Load walks

                DateTime now = DateTime.UtcNow;
                // Rows are added out of order, with user times 3, 1, 9 and 2 at 10 s, 30 s, 10 min
                // and 20 s ago.
                db.ProcessorStats.AddObject(new ProcessorStat { TimeStamp = now.AddSeconds(-10), PercentUserTime = 3, PercentPrivilegedTime = 1 });
                db.ProcessorStats.AddObject(new ProcessorStat { TimeStamp = now.AddSeconds(-30), PercentUserTime = 1, PercentPrivilegedTime = 1 });
                db.ProcessorStats.AddObject(new ProcessorStat { TimeStamp = now.AddMinutes(-10), PercentUserTime = 9, PercentPrivilegedTime = 9 });
                db.ProcessorStats.AddObject(new ProcessorStat { TimeStamp = now.AddSeconds(-20), PercentUserTime = 2, PercentPrivilegedTime = 1 });
                db.SaveChanges();

                ProcessorStat[] stats = engine.GetRecentCpuUsage(2);
                // Sorted oldest first, the rows 30, 20 and 10 seconds old give 1, 2, 3. The
                // ten-minute-old 9 falls outside the frame asked for with 2.
                Assert.Equal(new long?[] { 1, 2, 3 }, stats.Select(s => s.PercentUserTime));
                // The last record is the newest one, 10 seconds old, with user time 3.
                Assert.Equal(3, engine.GetLastCPURecord().PercentUserTime);
            }
        }

        [DatabaseFact]
        public void RecordsByPidKeepTheNewestMinutesSorted()
        {
            m_Domain.Run(nameof(RecordsByPid));
        }

        static void RecordsByPid()
        {
            using (ProcessDatabaseSQLiteModel db = FreshDatabase())
            {
                DateTime now = DateTime.UtcNow;
                // Counting down from 79 inserts pid 7 records from 79 seconds ago up to now, in
                // time order.
                for (int i = 79; i >= 0; i--)
                    db.MonitoredProcesses.AddObject(Process(1, 7, now.AddSeconds(-i)));
                db.MonitoredProcesses.AddObject(Process(1, 8, now));
                db.SaveChanges();

                PCAnalyzerEngine.Classes.PCAnalyzerEngine engine = new PCAnalyzerEngine.Classes.PCAnalyzerEngine();
                MonitoredProcess[] records = engine.GetRecentProcessRecordsByPid(1, 7);

                // One minute at one record a second, plus the session's first record.
                Assert.Equal(61, records.Length);
                Assert.All(records, r => Assert.Equal(7, r.ProcessId));
                Assert.Equal(records.OrderBy(r => r.TimeStamp).Select(r => r.Id), records.Select(r => r.Id));
                // The unbounded queries return every row regardless of age: 80 for pid 7 plus 1
                // for pid 8.
                Assert.Equal(81, engine.GetProcessRecordsByPid(7).Count + engine.GetProcessRecordsByPid(8).Count);
            }
        }

        [DatabaseFact]
        public void ProblemProcessesCanBeIgnoredAndRemoved()
        {
            m_Domain.Run(nameof(ProblemProcesses));
        }

        static void ProblemProcesses()
        {
            using (ProcessDatabaseSQLiteModel db = FreshDatabase())
            {
                db.ProblemProcesses.AddObject(new ProblemProcess { ProcessId = 100 });
                db.ProblemProcesses.AddObject(new ProblemProcess { ProcessId = 200 });
                db.SaveChanges();
            }

            // The seeding context is closed before the engine changes the same rows.
            PCAnalyzerEngine.Classes.PCAnalyzerEngine engine = new PCAnalyzerEngine.Classes.PCAnalyzerEngine();
            engine.IgnoreProblemProcess("100");
            engine.RemovePerformanceAlert(200);
            engine.RemovePerformanceAlert(999);	// unknown pid: nothing removed, no error
            // The pid arrives as text and is parsed, so non-numeric text throws FormatException.
            Assert.Throws<FormatException>(() => engine.IgnoreProblemProcess("pid"));

            // Only 100 remains, now marked Ignore; 200 was removed and 999 changed nothing.
            ProblemProcess problem = Assert.Single(new PCAnalyzerEngine.Classes.PCAnalyzerEngine().ProblemProcesses());
            Assert.Equal(100, problem.ProcessId);
            Assert.True(problem.Ignore);
        }
    }

    // In one collection with EltaLinUtilitiesTests, which also makes and removes the machine
    // store's folder, so the two never run at once (each removes only a folder it made).
    [Collection("PropMgr machine store")]
    public class DBTriggerUtilsTests : IDisposable
    {
        // DBTriggerUtils opens PCAnalyzer.stg at machine scope, the settings store's fixed place.
        readonly FixedPlaceFile m_Store = new FixedPlaceFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PropMgr", "PCAnalyzer.stg"));

        /// <summary>
        /// xUnit makes an instance per test, so the store file is set aside and restored around
        /// every test.
        /// </summary>
        public void Dispose()
        {
            m_Store.Dispose();
        }

        [Fact]
        public void DisabledAlertCategoriesReadAsDisabled()
        {
            DBTriggerUtils utils = new DBTriggerUtils();
            Assert.True(utils.IsEnabled("cpu"));	// never set

            // A single call naming CPU and Memory is expected to disable both cpu and memory,
            // leaving disk enabled.
            utils.DisableAlerts("CPU and Memory");

            Assert.False(utils.IsEnabled("cpu"));
            Assert.False(utils.IsEnabled("memory"));
            Assert.True(utils.IsEnabled("disk"));
        }
    }

    public class PCAnalyzerUITests
    {
        [Fact]
        public void ByteRatesStepUpBy1024AndRound()
        {
            string unit = "";
            Assert.Equal(500, PCAnalyzerUI.Globals.RoundBytesPerSec(500, ref unit));
            Assert.Equal("Bps", unit);
            Assert.Equal(1024, PCAnalyzerUI.Globals.RoundBytesPerSec(1024, ref unit));	// 1 KBps is not above 1
            Assert.Equal("Bps", unit);
            // 524288 / 1024 = 512, so the unit becomes KBps.
            Assert.Equal(512, PCAnalyzerUI.Globals.RoundBytesPerSec(524288, ref unit));
            Assert.Equal("KBps", unit);
            // 3000000 / 1024 / 1024 = 2.861..., which is rounded to two decimals as 2.86 MBps.
            Assert.Equal(2.86, PCAnalyzerUI.Globals.RoundBytesPerSec(3000000, ref unit));
            Assert.Equal("MBps", unit);
            // 3221225472 is 3 × 1024³; dividing twice by 1024 gives 3072, which stays in MBps.
            Assert.Equal(3072, PCAnalyzerUI.Globals.RoundBytesPerSec(3221225472d, ref unit));	// MBps is the largest unit
            Assert.Equal("MBps", unit);
        }

        [Fact]
        public void FilePathOfNoFileReadsUnknown()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pcanalyzertests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "app.exe");
                // An empty file is enough, because only existence decides whether the path comes
                // back unchanged or as "Unknown".
                File.WriteAllText(file, "");
                Assert.Equal(file, PCAnalyzerUI.Globals.FixFilePath(file));
                Assert.Equal("Unknown", PCAnalyzerUI.Globals.FixFilePath(Path.Combine(dir, "gone.exe")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SoftwareIsFoundByCommandLineThenByExeName()
        {
            PCAnalyzerUI.ExternalSoftwareInformation info = PCAnalyzerUI.ExternalSoftwareInformation.Instance;

            // A listed full command line wins over its executable, while a different command line
            // for svchost falls back to the entry for the executable name.
            Assert.Equal("Network Services Host", (string)info.SoftwareInformation("svchost.exe -k netsvcs").Element("name"));
            Assert.Equal("Host Process for Windows Services", (string)info.SoftwareInformation(@"C:\Windows\System32\svchost.exe -k LocalService").Element("name"));
            // A quoted path with arguments and an upper-case extension is still matched.
            Assert.Equal("Y", (string)info.SoftwareInformation("\"C:\\Windows\\Explorer.EXE\" /factory").Element("status"));
            Assert.Null(info.SoftwareInformation("unknown.exe -x"));
            // Unknown executables and an empty command line both give null rather than an element.
            Assert.Null(info.SoftwareInformation(""));
        }
    }
}

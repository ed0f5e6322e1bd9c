/*
 * Exercises EltaLinUtilities, OSUtilities and MediaMonitor against real folders.
 * EltaLinMediaFixture makes a unique temp folder and runs EltaLinUtilities' static constructor
 * once with the current directory set inside it. Each EltaLinUtilities test then writes or deletes
 * the XML that the instance constructor loads, before creating an instance. The shutdown test also
 * reads and writes AppExecutionState in GlobalProperties through CPropMgrProxy and puts the
 * earlier value back in a finally block, which is why its class belongs to a named collection.
 * OSUtilitiesTests and MediaMonitorTests get a fresh GUID-named folder per test, which Dispose
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using EltaLin.Classes;
using Xunit;

namespace EltaLinTests
{
    // EltaLinUtilities keeps the working directory of its first use (a static), and reads
    // RegisteredFiles.xml from there: the fixture makes that a temp folder.
    public class EltaLinMediaFixture : IDisposable
    {
        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens, and the GUID keeps the folders of
        /// concurrent runs apart.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "EltaLinTests_" + Guid.NewGuid().ToString("N"));
        public readonly string Media;

        public EltaLinMediaFixture()
        {
            Media = Path.Combine(Root, "media");
            Directory.CreateDirectory(Media);
            // The current directory is process-wide, so it is captured here and restored in the
            // finally block even if the static constructor throws.
            string strCurrent = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Media);
            try
            {
                // Forces the static constructor to run now, while the current directory is Media.
                // A type initializer runs at most once per AppDomain, so if EltaLinUtilities was
                // touched earlier in the process, it keeps that earlier directory and this call
                // does nothing.
                RuntimeHelpers.RunClassConstructor(typeof(EltaLinUtilities).TypeHandle);
            }
            finally
            {
                Directory.SetCurrentDirectory(strCurrent);
            }
            // The loaded path is built from a URI and need not be Media itself, so its folder is
            // created here; CreateDirectory on an existing folder does nothing.
            Directory.CreateDirectory(Path.GetDirectoryName(RegisteredFiles));
        }

        // The file the constructor loads: XDocument.Load takes its path as a URI (on Windows that is
        // media\RegisteredFiles.xml, here media./RegisteredFiles.xml).
        public string RegisteredFiles => new Uri(Media + @".\RegisteredFiles.xml").LocalPath;

        public void Dispose()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// xUnit runs the classes of one collection one after another, never in parallel with each
    /// other.
    /// </summary>
    [Collection("PropMgr machine store")]
    public class EltaLinUtilitiesTests : IClassFixture<EltaLinMediaFixture>
    {
        readonly EltaLinMediaFixture m_Media;

        public EltaLinUtilitiesTests(EltaLinMediaFixture media)
        {
            m_Media = media;
        }

        [Fact]
        public void WithoutRegisteredFilesTheRunCannotStart()
        {
            // File.Delete does not throw for a missing file, so this works whichever test ran
            // before.
            File.Delete(m_Media.RegisteredFiles);
            Assert.Throws<FileNotFoundException>(() => new EltaLinUtilities());
        }

        [Fact]
        public void EmptyRunRaisesCompletion()
        {
            // The test expects this one-entry list to queue nothing. ExecuteOperations(false) then
            // runs an empty queue, raising no progress event and exactly one OT_SHUTDOWN
            // completion.
            File.WriteAllText(m_Media.RegisteredFiles, "<RegisteredFiles><File>mxctxmnu.dll</File></RegisteredFiles>");
            EltaLinUtilities setup = new EltaLinUtilities();
            var completed = new List<OperationsCompletedEventArgs.OperationTypes>();
            int nProgress = 0;
            setup.ProgressUpdateEvent += (s, e) => nProgress++;
            setup.OperationsCompletedEvent += (s, e) => completed.Add(e.OperationType);

            Assert.Equal(0, setup.OperationCount());
            setup.ExecuteOperations(false);

            Assert.Equal(0, nProgress);
            Assert.Equal(new[] { OperationsCompletedEventArgs.OperationTypes.OT_SHUTDOWN }, completed.ToArray());
        }

        // The execution state sits in the machine scope of the property store (the stand-in's
        // default file, which other tests may share): the test puts back the value it found and
        // removes the file and folder if it made them.
        [Fact]
        public void ShutdownQueuesOnlyAfterPortableStart()
        {
            File.WriteAllText(m_Media.RegisteredFiles, "<RegisteredFiles><File>mxctxmnu.dll</File></RegisteredFiles>");
            // Whether the store and its folder already exist is recorded first, so that cleanup
            // removes only what this test created.
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PropMgr");
            string strStore = Path.Combine(strDir, "PropMgr.stg");
            bool bDirExisted = Directory.Exists(strDir), bStoreExisted = File.Exists(strStore);
            // Reading with two different defaults tells a stored value from a missing one: a
            // stored 5 reads 5 both times, while a missing value reads 99 and then 98.
            uint uBefore = GetState(), uMissing = GetState(98);   // equal only when a value is stored
            try
            {
                SetState(1);    // LES_INSTALLED
                // With the installed state, the test expects ShutdownAQ to queue nothing and to
                // leave the stored state at 1.
                EltaLinUtilities setup = new EltaLinUtilities();
                setup.ShutdownAQ();
                Assert.Equal(0, setup.OperationCount());
                Assert.Equal(1u, GetState());

                SetState(3);    // LES_PORTABLE
                // A new instance is made after the state changes, and the test expects ShutdownAQ
                // to queue work and reset the stored state to 0.
                setup = new EltaLinUtilities();
                setup.ShutdownAQ();
                Assert.True(setup.OperationCount() > 0);
                Assert.Equal(0u, GetState());   // back to LES_INVALID
            }
            finally
            {
                // Runs even when an assertion fails. With uBefore and uMissing both 5, the value 5
                // is written back; with 99 and 98, the name is removed.
                using (CPropMgrProxy propMgr = new CPropMgrProxy())
                {
                    propMgr.Open("GlobalProperties", 1u);
                    if (uBefore == uMissing)
                        propMgr.SetDWORD("AppExecutionState", uBefore);
                    else
                        propMgr.RemoveName("AppExecutionState");
                }
                // The store is deleted only if it was absent before, exists now and is empty after
                // the removal above.
                if (!bStoreExisted && File.Exists(strStore) && new FileInfo(strStore).Length == 0)
                    File.Delete(strStore);
                // The folder is removed only if this test made it and nothing is left in it.
                if (!bDirExisted && Directory.Exists(strDir) && Directory.GetFileSystemEntries(strDir).Length == 0)
                    Directory.Delete(strDir);
            }
        }

        static void SetState(uint uState)
        {
            using (CPropMgrProxy propMgr = new CPropMgrProxy())
            {
                propMgr.Open("GlobalProperties", 1u);
                Assert.Equal(0, propMgr.SetDWORD("AppExecutionState", uState));
            }
        }

        // A missing value leaves uState as given.
        static uint GetState(uint uState = 99)
        {
            using (CPropMgrProxy propMgr = new CPropMgrProxy())
            {
                propMgr.Open("GlobalProperties", 1u);
                // The return code of GetDWORD is not checked; only the ref value is returned.
                propMgr.GetDWORD("AppExecutionState", ref uState);
                return uState;
            }
        }
    }

    /// <summary>
    /// xUnit makes a new instance per test, so every test gets its own folder and Dispose removes
    /// it afterwards.
    /// </summary>
    public class OSUtilitiesTests : IDisposable
    {
        readonly string m_strDir = Path.Combine(Path.GetTempPath(), "EltaLinTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_strDir))
                Directory.Delete(m_strDir, true);
        }

        /// <summary>
        /// Builds root/a.txt and root/sub/deep/b.txt, one file at the top and one two levels down,
        /// and returns root.
        /// </summary>
        string MakeTree(string strName)
        {
            string strRoot = Path.Combine(m_strDir, strName);
            Directory.CreateDirectory(Path.Combine(strRoot, "sub", "deep"));
            File.WriteAllText(Path.Combine(strRoot, "a.txt"), "a");
            File.WriteAllText(Path.Combine(strRoot, "sub", "deep", "b.txt"), "b");
            return strRoot;
        }

        [Fact]
        public void CopyRecursiveAddsOnlyMissingFiles()
        {
            string strSource = MakeTree("source");
            string strTarget = Path.Combine(m_strDir, "target");
            Directory.CreateDirectory(strTarget);
            // A target a.txt with different content shows whether CopyRecursive overwrites: it
            // must keep "kept" while still creating sub/deep/b.txt.
            File.WriteAllText(Path.Combine(strTarget, "a.txt"), "kept");

            OSUtilities.CopyRecursive(strSource, strTarget);

            Assert.Equal("kept", File.ReadAllText(Path.Combine(strTarget, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(strTarget, "sub", "deep", "b.txt")));
            // A missing source must throw DirectoryNotFoundException rather than silently copy
            // nothing.
            Assert.Throws<DirectoryNotFoundException>(() => OSUtilities.CopyRecursive(Path.Combine(m_strDir, "missing"), strTarget));
        }

        [Fact]
        public void DelTreeRemovesNestedTree()
        {
            string strRoot = MakeTree("tree");

            OSUtilities.DelTree(strRoot);
            OSUtilities.DelTree(strRoot);   // already gone: nothing to do

            Assert.False(Directory.Exists(strRoot));
        }
    }

    public class MediaMonitorTests : IDisposable
    {
        readonly string m_strDir = Path.Combine(Path.GetTempPath(), "EltaLinTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_strDir))
                Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void ReportsMediaAppearingAndDisappearing()
        {
            var events = new List<MediaMonitorEventArgs.MediaMonitorEventTypes>();
            // AutoResetEvent releases one WaitOne per Set and then resets itself, so each wait
            // below consumes one event.
            var changed = new AutoResetEvent(false);
            Directory.CreateDirectory(m_strDir);
            MediaMonitor monitor = new MediaMonitor(m_strDir, 50);
            // The handler may run on another thread, hence the lock around the list.
            monitor.MediaMonitorEvent += (s, e) => { lock (events) events.Add(e.MediaMonitorEventType); changed.Set(); };

            // The folder exists when the monitor starts, so the first event must arrive within
            // five seconds and report the media as present.
            Assert.True(changed.WaitOne(5000));
            Assert.True(monitor.IsMediaAvailable());

            Directory.Delete(m_strDir);
            Assert.True(changed.WaitOne(5000));
            Assert.False(monitor.IsMediaAvailable());
            monitor.Dispose();

            // There must be exactly two events, insertion before removal; a repeated insertion
            // would fail here.
            Assert.Equal(new[] { MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_INSERTED, MediaMonitorEventArgs.MediaMonitorEventTypes.MMET_MEDIA_REMOVED }, events.ToArray());
        }

        // Each monitor has its own stop flag: one disposed earlier does not stop the next.
        [Fact]
        public void MonitorStartedAfterAnotherWasDisposedStillReports()
        {
            Directory.CreateDirectory(m_strDir);
            // This monitor is created and disposed at once; the second monitor below must still
            // raise its first event within five seconds.
            new MediaMonitor(m_strDir, 50).Dispose();

            var changed = new AutoResetEvent(false);
            MediaMonitor monitor = new MediaMonitor(m_strDir, 50);
            monitor.MediaMonitorEvent += (s, e) => changed.Set();

            Assert.True(changed.WaitOne(5000));
            monitor.Dispose();
        }
    }
}

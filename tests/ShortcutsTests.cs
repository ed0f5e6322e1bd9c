using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BrokenShortcutCleanerUI.Classes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrokenShortcutCleanerUI Broken shortcut cleaner: scan, stop and remove through its ViewAdapter and data set, on a
    /// temp folder standing in for a drive.
    /// </summary>
    public class ShortcutsTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "ShortcutsTests_" + Guid.NewGuid().ToString("N"));
        readonly string _good, _broken, _folder, _shell;
        readonly UiContext _ui = new UiContext();

        public ShortcutsTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "sub"));
            string target = Path.Combine(_dir, "target.txt");
            File.WriteAllText(target, "x");
            _good = WriteLink("good.lnk", target);
            _broken = WriteLink(Path.Combine("sub", "broken.lnk"), Path.Combine(_dir, "gone.txt"));
            _folder = WriteLink("folder.lnk", Path.Combine(_dir, "sub"));
            _shell = WriteLink("shell.lnk", null);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>A shell link (MS-SHLLINK) whose LinkInfo holds an ANSI LocalBasePath; with no
        /// path, a link holding only an item-ID list (a shell item, no file-system target).</summary>
        string WriteLink(string name, string target)
        {
            var b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(0x4C));
            b.AddRange(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
            b.AddRange(BitConverter.GetBytes(target == null ? 0x1 : 0x2)); // HasLinkTargetIDList / HasLinkInfo
            b.AddRange(new byte[0x4C - 24]);
            if (target == null)
                b.AddRange(new byte[] { 2, 0, 0, 0 }); // IDListSize 2, terminal id
            else
            {
                byte[] path = Encoding.ASCII.GetBytes(target + "\0");
                byte[] volume = { 0x11, 0, 0, 0, 3, 0, 0, 0, 0, 0, 0, 0, 0x10, 0, 0, 0, 0 };
                int pathOffset = 0x1C + volume.Length, suffixOffset = pathOffset + path.Length;
                foreach (int v in new[] { suffixOffset + 1, 0x1C, 1, 0x1C, pathOffset, 0, suffixOffset })
                    b.AddRange(BitConverter.GetBytes(v));
                b.AddRange(volume);
                b.AddRange(path);
                b.Add(0);
            }
            b.AddRange(new byte[4]);
            string file = Path.Combine(_dir, name);
            File.WriteAllBytes(file, b.ToArray());
            return file;
        }

        /// <summary>Stands for the UI thread's dispatcher context, which the data set captures when
        /// created (Mono has no DispatcherSynchronizationContext; xunit's own context posts to the
        /// thread pool, out of order): posts run in order on the test thread while it pumps.</summary>
        sealed class UiContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> _posts = new BlockingCollection<Action>();
            public override void Post(SendOrPostCallback d, object state) => _posts.Add(() => d(state));
            public void Install() => SetSynchronizationContext(this);
            /// <summary>Runs posted work until done() holds or the time is up.</summary>
            public void Pump(Func<bool> done, int ms)
            {
                var end = DateTime.UtcNow.AddMilliseconds(ms);
                while (!done() && DateTime.UtcNow < end)
                    if (_posts.TryTake(out var action, 20))
                        action();
            }
        }

        /// <summary>The adapter with every drive row unticked except one, pointed at the temp folder.</summary>
        ViewAdapter AdapterOnTempFolder()
        {
            _ui.Install();
            var adapter = new ViewAdapter();
            adapter.ViewType = EnumViewType.eAdvanced;
            var driveRows = adapter.ViewModel.Where(v => v.Level == 1).ToList();
            Assert.NotEmpty(driveRows);
            driveRows[0].DriveItem.Name = _dir;
            foreach (var row in driveRows.Skip(1))
                row.ItemCheckStatus = false;
            return adapter;
        }

        [Fact]
        public void Scan_FindsAndCountsOnlyTheBrokenShortcut()
        {
            var adapter = AdapterOnTempFolder();
            int uiThread = Thread.CurrentThread.ManagedThreadId;
            bool finished = false, offUiThread = false;
            adapter.FinishAllScanEvent += (s, e) => finished = true;
            adapter.PropertyChanged += (s, e) => offUiThread |= Thread.CurrentThread.ManagedThreadId != uiThread;
            adapter.ViewModel.CollectionChanged += (s, e) => offUiThread |= Thread.CurrentThread.ManagedThreadId != uiThread;
            Assert.Equal(0, adapter.PercentForDrives2);

            adapter.StartScan = true;
            _ui.Pump(() => finished, 10000);

            Assert.True(finished);
            Assert.False(offUiThread); // the bound list and texts change on the UI thread only
            Assert.Equal(1u, adapter.TotalBrokenShortcuts);
            Assert.Equal(4u, adapter.TotalShortcuts);
            var found = adapter.ViewModel.Single(v => v.Level == 2);
            Assert.Equal(_broken, found.BrokenShortcutItem.LinkPath);
            Assert.Equal(Path.Combine(_dir, "gone.txt"), found.BrokenShortcutItem.TargetPath);
            Assert.Equal("100", adapter.PercentForDrives);
        }

        [Fact]
        public void StopScan_RaisesNoFinishedEvent()
        {
            var adapter = AdapterOnTempFolder();
            bool finished = false, changed = false;
            adapter.FinishAllScanEvent += (s, e) => finished = true;
            adapter.StartScan = true;
            adapter.PropertyChanged += (s, e) => changed = true;
            _ui.Pump(() => changed, 10000); // the scan's first progress has reached the page
            Assert.True(changed);

            adapter.StopScan = true; // as ScanningWnd's Stop button, on the UI thread
            changed = false;
            _ui.Pump(() => finished || changed, 1000);

            Assert.False(finished);
            Assert.False(changed);
            Assert.Equal(0u, adapter.TotalBrokenShortcuts);
        }

        [Fact]
        public void RemoveLinkFile_DeletesAndCountsIt()
        {
            _ui.Install();
            var data = new BrokenShortcutsDataSet();
            var drive = new TargetDriveInfoEx(_dir, 3, "");
            bool finished = false;
            data.ScanningFinishedEvent += (s, e) => finished = true;
            data.ScanDrive(drive);
            _ui.Pump(() => finished, 10000);
            Assert.True(finished);
            var item = drive.BrokenShortItemExVec.Single();
            var changes = new List<string>();
            data.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            data.RemoveLinkFile(item);

            Assert.False(File.Exists(_broken));
            Assert.True(File.Exists(_good) && File.Exists(_folder) && File.Exists(_shell));
            Assert.Equal(1u, data.RemovedBrokenShortcuts);
            Assert.Equal(new[] { "RemovedBrokenShortcuts" }, changes);
            Assert.Same(item, drive.BrokenShortItemExVec.Single()); // the cleaner is enumerating it
        }

        [Fact]
        public void DriveTicks_ListAndEnableScanning()
        {
            var adapter = new ViewAdapter();
            adapter.ViewType = EnumViewType.eNormal;
            Assert.Equal(new uint[] { 0 }, adapter.ViewModel.Where(v => v.Level == 0).Select(v => v.GroupID));
            adapter.ViewType = EnumViewType.eAdvanced;
            Assert.Equal(3, adapter.ViewModel.Count(v => v.Level == 0));
            var driveRows = adapter.ViewModel.Where(v => v.Level == 1).ToList();
            Assert.NotEmpty(driveRows);

            foreach (var row in driveRows)
                row.ItemCheckStatus = false;
            Assert.False(adapter.EnableScanning);

            driveRows[0].ItemCheckStatus = true;
            Assert.True(adapter.EnableScanning);

            var drive = driveRows[0].DriveItem;
            adapter.ViewModel.First(v => v.Level == 0 && v.GroupID == driveRows[0].GroupID).ItemCheckStatus = false;
            Assert.False(drive.IsChecked);
        }
    }
}

/*
 * Drives the disk-space engines on files written into a per-test temp folder. The constructor
 * swaps the shared settings and database singletons for ones over files in that folder, so every
 * setting and record a test writes lands there. Building a new instance over the same path reads
 * them back. Engine tests start ScanManager's shared worker threads, queue tasks, wait with Drain
 * for each stage to go idle, and suspend the threads in finally. The collection tests build rows
 * from SmallGroupObject groups and check that each file row sits under its own header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using SOLLATRA;
using SOLLATRA.Data;
using SOLLATRA.EventArgsEx;
using SOLLATRA.Utilities;
using SOLLATRA.ViewModel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// SOLLATRA (disk space saver): the duplicate and large-file engines (ScanManager's worker
	/// threads over files written here), similar-name grouping, the history and scan-target store,
	/// file types. Settings and the store are pointed at files under a temp folder; nothing here
	/// creates the junk or browser COM engines.
	/// </summary>
	public class SollatraTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "SollatraTests_" + Guid.NewGuid().ToString("N"));
		private readonly string files;

		public SollatraTests()
		{
			files = Path.Combine(dir, "files");
			Directory.CreateDirectory(files);
			// Set before any view model reads SettingsVM.VM, so settings load from and save to
			// this test's folder.
			SettingsVM.VM = new SettingsVM(Path.Combine(dir, "Product.cfg"));
			// Replacing the helper is also how the store tests force a reload from the XML file.
			DSSDBHelper.Helper = new DSSDBHelper(Path.Combine(dir, "SOLLATRA.xml"));
		}

		public void Dispose()
		{
			// The duplicates view model saves its scan targets when finalized; here that would
			// write into this removed folder.
			GC.SuppressFinalize(DuplicatesFinderViewModel.DuplicatesVM);
			Directory.Delete(dir, true);
		}

		private string Write(string name, string content)
		{
			string path = Path.Combine(files, name);
			// Text is written as UTF-8, so each ASCII character is one byte: "same content" is a
			// 12-byte file.
			File.WriteAllText(path, content);
			return path;
		}

		/// <summary>
		/// Waits until the workers have emptied the queue of this thread type and are idle, as
		/// ScanManager's status timer does before it moves to the next stage.
		/// </summary>
		private static void Drain(ScanThreadType type)
		{
			ScanManager mgr = ScanManager.ScanMgr;
			int idle = 0;
			for (int i = 0; i < 400 && idle < 3; i++)
			{
				Thread.Sleep(25);
				// A poll counts as idle only when this type's queue is empty and no worker is
				// running. Any busy poll resets the count, so three idle polls in a row are needed
				// within 400 polls of 25 ms, about 10 seconds.
				idle = (mgr.GetTaskCount(type, out int max) == 0 && !mgr.IsThreadsRunning) ? idle + 1 : 0;
			}
			Assert.Equal(3, idle);
		}

		[Fact]
		public void DuplicateScan_GroupsFilesOfSameContentOnly()
		{
			Write("a.txt", "same content");
			Write("b.doc", "same content");
			Write("c.txt", "diff content");   // same size, other content
			Write("d.mp3", "unique");

			var bySize = new SizeDictionary();
			var byHash = new HashDictionary();
			var found = new DupObjectCollection();
			ScanManager mgr = ScanManager.ScanMgr;
			// The thread status is set for the scan type before the threads start and before any
			// task is queued.
			mgr.InitThreadStatus(ScanType.ScanDuplicate);
			mgr.StartThreads();
			try
			{
				mgr.AddTask(new ScanDiskTask(files, bySize, true));
				Drain(ScanThreadType.ScanDiskThread);
				// The size stage groups the three 12-byte files; d.mp3 has a size of its own.
				foreach (SmallGroupObject group in bySize.GetDupStacks())
					mgr.AddTask(new CalculateHashTask(group, byHash));
				// Each stage's tasks are queued first, then the manager switches to that thread
				// type, and Drain waits on the same type.
				mgr.Switch2CalHash();
				Drain(ScanThreadType.CalculateHashThread);
				foreach (SmallGroupObject group in byHash.GetDupStacks())
					mgr.AddTask(new MakeDupCollectionTask(group, found));
				mgr.Switch2MakeDupCollection();
				Drain(ScanThreadType.MakeDupCollectionThread);
			}
			finally
			{
				// Suspending in finally keeps a failed Drain from leaving the shared workers
				// running into the next test.
				mgr.SuspendThreads();
			}

			Assert.Single(found, f => f.IsGroupHeader);
			Assert.Equal(new[] { "a.txt", "b.doc" }, found.Where(f => !f.IsGroupHeader).Select(f => f.Name).OrderBy(n => n));
			// Sizes count every scanned file: 12 × 3 + 6 = 42 in total, 36 for the .txt and .doc
			// files, and 6 for the .mp3.
			Assert.Equal(12 * 3 + 6, bySize.TotalSize);
			Assert.Equal(12 * 3, bySize.DocumentsSize);
			Assert.Equal(6, bySize.MusicSize);
		}

		[Fact]
		public void LargeFilesScan_KeepsLargestFilesPerType()
		{
			Write("small.mp3", new string('x', 10));
			Write("big.mp3", new string('x', 300));
			Write("mid.mp3", new string('x', 200));
			Write("movie.avi", new string('x', 100));
			Write("notes.txt", new string('x', 50));
			Write("data.bin", new string('x', 400));

			// Each set keeps only its largest files, up to the capacity given: three overall and
			// two per type.
			var all = new SizeSortedSet(3);
			var music = new SizeSortedSet(2);
			var video = new SizeSortedSet(2);
			var image = new SizeSortedSet(2);
			var app = new SizeSortedSet(2);
			var doc = new SizeSortedSet(2);
			var other = new SizeSortedSet(2);
			var target = new ScanTarget("files", files, ScanTargetType.CustomFolder, true);
			ScanManager mgr = ScanManager.ScanMgr;
			mgr.InitThreadStatus(ScanType.ScanTopSize);
			mgr.StartThreads();
			try
			{
				mgr.AddTask(new TopSizeScanTask(files, all, music, video, image, app, doc, other, target));
				Drain(ScanThreadType.ScanTopSizeThread);
			}
			finally
			{
				mgr.SuspendThreads();
			}

			// Sets hold files in ascending size, so Reverse lists the largest first: 400, 300,
			// 200. small.mp3, at 10 bytes, falls out of the music set.
			Assert.Equal(new[] { "data.bin", "big.mp3", "mid.mp3" }, all.Reverse().Select(f => f.Name));
			Assert.Equal(new[] { "big.mp3", "mid.mp3" }, music.Reverse().Select(f => f.Name));
			Assert.Equal(new[] { "movie.avi" }, video.Select(f => f.Name));
			Assert.Equal(new[] { "notes.txt" }, doc.Select(f => f.Name));
			Assert.Equal(new[] { "data.bin" }, other.Select(f => f.Name));
			// The target counts every file, kept or not: 10 + 300 + 200 + 100 + 50 + 400 = 1060,
			// of which 510 is music.
			Assert.Equal(1060, target.ScanSize);
			Assert.Equal(510, target.MusicSize);
			Assert.Equal(UserTaskState.Finish, target.State);
		}

		/// <summary>
		/// The similar-name stages as ScanManager runs them: names into a NameDictionary, its new
		/// keys into the FuzzyDictionary, the files into it, and the groups it reports, with the
		/// similarity the settings give.
		/// </summary>
		private static List<string[]> SimilarNameGroups(params SmallFileObject[] fileObjects)
		{
			// The percentage is copied on each call, so the grouping follows the NameSimilar
			// setting the test has just changed.
			ScanManager.ScanMgr.NameSimilarPercent = DuplicatesFinderViewModel.DuplicatesVM.NameSimilarPercent;
			var byName = new NameDictionary();
			var fuzzy = new FuzzyDictionary();
			foreach (SmallFileObject f in fileObjects)
				byName.AddFileObject(f);
			foreach (string key in byName.GetNewKeys())
				fuzzy.AddKey(key);
			foreach (SmallGroupObject group in byName.Values)
				fuzzy.AddFileGroup(group);
			var groups = new List<string[]>();
			// A null result is treated as no groups, and names are sorted so the comparison
			// ignores order.
			foreach (SmallGroupObject group in fuzzy.GetDupStacks() ?? new SmallGroupObject[0])
				groups.Add(group.Select(f => f.Name).OrderBy(n => n).ToArray());
			return groups;
		}

		private SmallGroupObject Group(int hash, params string[] names)
		{
			// Each test file is 5 bytes. The hash is the group's key, so a group added with an
			// existing hash merges into it.
			var g = new SmallGroupObject(new BigInteger(hash));
			foreach (string n in names)
				g.Push(new SmallFileObject(n, files, 5));
			return g;
		}

		private static void AssertRowsUnderOwnHeader(DupObjectCollection rows)
		{
			DupGroupObject header = null;
			// Every file row must point back to the nearest header above it.
			foreach (IFileObject row in rows)
			{
				if (row.IsGroupHeader)
					header = (DupGroupObject)row;
				else
					Assert.Same(header, ((FileObject)row).Parent);
			}
		}

		[Fact]
		public void DupCollection_MergeAfterCollapsedGroup_GoesUnderItsHeader()
		{
			var rows = new DupObjectCollection();
			rows.Add(Group(1, "a1", "a2", "a3"));
			rows.Add(Group(2, "b1", "b2"));
			rows.Add(Group(3, "c1", "c2"));
			((DupGroupObject)rows[0]).IsExpanded = false;

			rows.Add(Group(2, "b3"));

			// Eight rows: three headers, b1 to b3, and c1 and c2. a's files are hidden while it is
			// collapsed, and b3 must still land under b's header.
			Assert.Equal(8, rows.Count);
			AssertRowsUnderOwnHeader(rows);
		}

		[Fact]
		public void DupCollection_MoveReplaceOntoListedFile_LeavesGroup()
		{
			var rows = new DupObjectCollection();
			rows.Add(Group(1, "a1", "a2", "a3"));
			var group = (DupGroupObject)rows[0];

			// a1 is replaced from a2. Collapsing and expanding rebuilds the rows from the group,
			// which must now hold only a2 and a3.
			rows.OnMoveReplaceFileObject(new FileMoveReplaceEventArgs(files, "a2", files, "a1"));
			group.IsExpanded = false;
			group.IsExpanded = true;

			Assert.Equal(2, group.Count);
			Assert.Equal(new[] { "a2", "a3" }, rows.Where(r => !r.IsGroupHeader).Select(r => r.Name).OrderBy(n => n));
		}

		[Fact]
		public void SimilarNames_GroupedAsTheSettingsSay()
		{
			Func<SmallFileObject[]> names = () => new[]
			{
				new SmallFileObject("1_holiday_photo.jpg", files, 10),
				new SmallFileObject("2_holiday_photo.jpg", files, 20),
				new SmallFileObject("report.doc", files, 30),
			};

			SettingsVM.VM.NameSimilar = SettingsVM.EmNameSimilar.Strict;
			// Under Strict, names that differ only by a leading number are not grouped.
			Assert.Empty(SimilarNameGroups(names()));

			SettingsVM.VM.NameSimilar = SettingsVM.EmNameSimilar.Loose;
			List<string[]> loose = SimilarNameGroups(names());
			Assert.NotEmpty(loose);
			Assert.All(loose, g => Assert.Equal(new[] { "1_holiday_photo.jpg", "2_holiday_photo.jpg" }, g));

			// Exact names in two folders are one group; ExcludeFileExt also joins other extensions.
			SettingsVM.VM.NameSimilar = SettingsVM.EmNameSimilar.Strict;
			SettingsVM.VM.ExcludeFileExt = true;
			List<string[]> noExt = SimilarNameGroups(new SmallFileObject("report.doc", files, 30), new SmallFileObject("report.pdf", dir, 40));
			Assert.Contains(noExt, g => g.SequenceEqual(new[] { "report.doc", "report.pdf" }));

			// A new SettingsVM over the same file reads Strict, so the setting was saved.
			Assert.Equal(SettingsVM.EmNameSimilar.Strict, new SettingsVM(Path.Combine(dir, "Product.cfg")).NameSimilar);
		}

		[Fact]
		public void History_KeptAcrossReload()
		{
			Assert.Empty(new HistoryCollection());

			// The record holds 3 MB of large files and 2048 bytes of junk. The all-zero record
			// after it is saved but not shown.
			DSSDBHelper.Helper.InsertRecord(new DBHistoryItem(new DateTime(2026, 1, 2, 3, 4, 5), 3 * 1024 * 1024, 0, 2048, 0));
			DSSDBHelper.Helper.InsertRecord(new DBHistoryItem(DateTime.Now, 0, 0, 0, 0));
			DSSDBHelper.Helper = new DSSDBHelper(Path.Combine(dir, "SOLLATRA.xml"));

			var history = new HistoryCollection();
			Assert.Equal(3 * 1024 * 1024 + 2048, history.GetSpaceSaved());
			Assert.Equal(3, history.Count);   // one group header with its two lines; the empty record is not shown
			Assert.True(history[0].IsGroupHeader);
			Assert.Equal("Large files: 3.00 MB saved", history[1].HistoryInfo);
			Assert.Equal("Junk files: 2.00 KB saved", history[2].HistoryInfo);
		}

		[Fact]
		public void ScanTargets_KeptPerTableAcrossReload()
		{
			string custom = Path.Combine(dir, "custom");
			Directory.CreateDirectory(custom);

			// Tables 0 and 1 are separate: the custom folder added to table 0 is absent from table
			// 1.
			var large = new ScanTargetTable(0);
			large.Add(0, new ScanTarget("custom", custom, ScanTargetType.Customized, true));
			List<ScanTarget> disks = large.OfType<ScanTarget>().Where(t => t.TargetType == (int)ScanTargetType.FixedDisk).ToList();
			// Fixed disks are deselected so that, once saved, the custom folder is the only
			// selected target.
			foreach (ScanTarget disk in disks)
				disk.IsSelected = false;
			large.UpdateTargetStatusToDataBase(0);
			Assert.DoesNotContain(new ScanTargetTable(1), t => t.FullPath == custom);

			DSSDBHelper.Helper = new DSSDBHelper(Path.Combine(dir, "SOLLATRA.xml"));
			var reloaded = new ScanTargetTable(0);
			Assert.Equal(new[] { custom }, reloaded.GetSelectedScanTarget().Select(t => t.FullPath));

			// Remove also writes to the store: after the reload, the folder is gone from table 0.
			reloaded.Remove(0, reloaded.First(t => t.FullPath == custom));
			DSSDBHelper.Helper = new DSSDBHelper(Path.Combine(dir, "SOLLATRA.xml"));
			Assert.DoesNotContain(new ScanTargetTable(0), t => t.FullPath == custom);
		}

		[Fact]
		public void FileType_ByExtension()
		{
			FileExtensionUtility types = FileExtensionUtility.Utility;
			// The extension is matched regardless of case or directory, and a name with no
			// extension is Other.
			Assert.Equal((int)FileExtensionUtility.FileType.Music, types.GetFileType(@"C:\a\song.MP3"));
			Assert.Equal((int)FileExtensionUtility.FileType.Video, types.GetFileType("clip.avi"));
			Assert.Equal((int)FileExtensionUtility.FileType.Image, types.GetFileType("pic.jpeg"));
			Assert.Equal((int)FileExtensionUtility.FileType.Application, types.GetFileType("setup.exe"));
			Assert.Equal((int)FileExtensionUtility.FileType.Document, types.GetFileType("notes.txt"));
			Assert.Equal((int)FileExtensionUtility.FileType.Other, types.GetFileType("archive.xyz"));
			Assert.Equal((int)FileExtensionUtility.FileType.Other, types.GetFileType("noextension"));
		}
	}
}

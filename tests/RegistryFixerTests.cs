/*
 * Exercises the protected-keys tree and the scan settings store against real files. xUnit builds a
 * new instance per test, so each test gets its own temp folder. Dispose removes that folder and
 * the regkeys.txt the tree tests write. Tree tests write the file, read RegNode.Root, change
 * statuses, Save and read Root again to see what persisted. Settings tests write through one
 * StorageFile and read through a second one over the same path.
 */
using System;
using System.IO;
using System.Linq;
using RegistryFixer.Settings.Data;
using Xunit;

namespace Tests
{
    // RegistryFixerSettings Registry fixer settings: the protected-keys tree (regkeys.txt beside the program, read and
    // written through IniFile) and the scan settings store (StorageFile over CPropMgrProxy).
    // RegistryFixerUI's section and item models hold PresentationCore members; their path is checked by reading.
    public class RegistryFixerTests : IDisposable
    {
        /// <summary>
        /// RegNode.Root reads this file, so each tree test writes it before its first read of Root.
        /// </summary>
        private readonly string _regkeys = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "regkeys.txt");
        /// <summary>
        /// A fresh Guid in the name keeps each test's settings file apart from every other run.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "RegistryFixerTests_" + Guid.NewGuid().ToString("N"));

        public RegistryFixerTests()
        {
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            File.Delete(_regkeys);
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Descends one child per name. Single fails on a missing name or on two children with the
        /// same name, so a second spelling that created its own node would fail here. Matching is
        /// case-sensitive: HKEY_USERS\A is found by the spelling the file used first.
        /// </summary>
        private static RegNode Find(RegNode node, params string[] path)
        {
            foreach (string name in path)
                node = node.Children.Single(p => p.Name == name);
            return node;
        }

        [Fact]
        public void ProtectedKeys_TreeFromFile_ChangedAndSaved_KeepsAnInnerKeyLock()
        {
            // Keys end in a backslash and carry their status as the value. The second line spells
            // an existing path in lower case, and the last uses an abbreviated hive.
            File.WriteAllText(_regkeys,
                "[User Locks]\r\n" +
                "HKEY_USERS\\A\\B\\=Locked\r\n" +
                "hkey_users\\a\\C\\=Blocked\r\n" +
                "HKLM\\Software\\=Locked\r\n");

            RegNode root = RegNode.Root;
            // The invalid HKLM key is dropped; the second spelling reuses HKEY_USERS\A.
            Assert.Equal(new[] { "HKEY_USERS" }, root.Children.Select(p => p.Name).ToArray());
            RegNode a = Find(root, "HKEY_USERS", "A");
            Assert.Equal(RegNode.KeyStatus.None, a.Status);
            Assert.Equal(RegNode.KeyStatus.Locked, Find(a, "B").Status);
            Assert.Equal(RegNode.KeyStatus.Blocked, Find(a, "C").Status);

            // Locking the inner key A clears the locks below it; the user's lock on A must survive
            // Save and reload.
            a.OnClick();
            Assert.Equal(RegNode.KeyStatus.Locked, a.Status);
            Assert.Equal(RegNode.KeyStatus.None, Find(a, "B").Status);
            // Add takes a path without the trailing backslash and creates the inner keys it needs;
            // it returns true for this new, valid key.
            Assert.True(root.Add("HKEY_CURRENT_USER\\X\\Y", RegNode.KeyStatus.Locked));
            root.Save();

            RegNode reloaded = RegNode.Root;
            Assert.Equal(RegNode.KeyStatus.Locked, Find(reloaded, "HKEY_USERS", "A").Status);
            Assert.Equal(RegNode.KeyStatus.Locked, Find(reloaded, "HKEY_CURRENT_USER", "X", "Y").Status);
            // Only the key named in Add gets the status; the inner key created for it stays None.
            Assert.Equal(RegNode.KeyStatus.None, Find(reloaded, "HKEY_CURRENT_USER", "X").Status);
        }

        [Fact]
        public void ProtectedKeys_LockAllAndUnlockAll()
        {
            File.WriteAllText(_regkeys, "[User Locks]\r\nHKEY_USERS\\A\\=Blocked\r\nHKEY_USERS\\B\\C\\=None\r\n");
            RegNode root = RegNode.Root;
            root.Add("HKEY_USERS\\B\\D", RegNode.KeyStatus.None);

            root.LockAll();
            // Only unlocked leaves are locked; the automatic block stays and inner keys stay open.
            Assert.Equal(RegNode.KeyStatus.Blocked, Find(root, "HKEY_USERS", "A").Status);
            Assert.Equal(RegNode.KeyStatus.Locked, Find(root, "HKEY_USERS", "B", "C").Status);
            Assert.Equal(RegNode.KeyStatus.Locked, Find(root, "HKEY_USERS", "B", "D").Status);
            Assert.Equal(RegNode.KeyStatus.None, Find(root, "HKEY_USERS", "B").Status);

            // Unlike LockAll, UnlockAll also clears the Blocked status.
            root.UnlockAll();
            Assert.Equal(RegNode.KeyStatus.None, Find(root, "HKEY_USERS", "A").Status);
            Assert.Equal(RegNode.KeyStatus.None, Find(root, "HKEY_USERS", "B", "C").Status);
        }

        [Fact]
        public void ProtectedKeys_IsValidKey()
        {
            Assert.True(RegNode.IsValidKey("HKEY_USERS\\.DEFAULT\\"));
            Assert.True(RegNode.IsValidKey("hkey_local_machine\\Software"));
            Assert.False(RegNode.IsValidKey("HKEY_FOO\\x"));
            Assert.False(RegNode.IsValidKey("HKLM\\x"));
            // An empty segment makes the key invalid, and null gives false rather than an
            // exception.
            Assert.False(RegNode.IsValidKey("HKEY_USERS\\\\x"));
            Assert.False(RegNode.IsValidKey(null));
        }

        [Fact]
        public void ScanSettings_SavedAndReadBack()
        {
            string file = Path.Combine(_temp, "RegFix.stg");
            // The values MainSettingsData.Save writes: C and D selected, red items hidden, fixed
            // drives partly selected (2), network drives none (0).
            var store = new StorageFile(file, "RegFix");
            store.SetBool("ShowRedItems", false);
            store.SetBool("ShowYellowItems", true);
            store.SetValue("DriveMask", 0x18u);
            store.SetValue("ScanDrives", 2u);
            store.SetValue("ScanNetworkDrives", 0u);

            // A second StorageFile over the same path shows the values reached the file and were
            // not only held by the first instance.
            var read = new StorageFile(file, "RegFix");
            Assert.Equal(0x18u, read.GetValue("DriveMask"));
            Assert.False(read.GetBool("ShowRedItems", true));
            Assert.True(read.GetBool("ShowYellowItems", false));
            // The default 9 is ignored because the name exists.
            Assert.Equal(2u, read.GetValue("ScanDrives", 9));
            Assert.Equal(0u, read.GetValue("ScanNetworkDrives", 9));
        }

        [Fact]
        public void ScanSettings_OtherValuesReadAsDefault_AndNullRemovesTheName()
        {
            string file = Path.Combine(_temp, "RegFix.stg");
            var store = new StorageFile(file, "RegFix");
            // A stored 2 is not read as a bool: GetBool returns its default, true with true and
            // false with false.
            store.SetValue("ShowRedItems", 2u);
            Assert.True(store.GetBool("ShowRedItems", true));
            Assert.False(store.GetBool("ShowRedItems", false));
            Assert.True(store.GetBool("ShowYellowItems", true));

            store.SetValue("DriveMask", 0x8u);
            // Setting null removes the name; a fresh instance reading null shows the removal was
            // written to the file.
            store.SetValue("DriveMask", null);
            Assert.Null(new StorageFile(file, "RegFix").GetValue("DriveMask"));
        }
    }
}

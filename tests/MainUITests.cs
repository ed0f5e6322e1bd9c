using BELVIVEL.Common;
using MainUI;
using Xunit;

namespace MainUITests
{
    public class ToolTableTests
    {
        // Every id the code raises: the overview pages, the started programs, the managed tools on
        // their tabs and the native tool commands that ToolHostEx takes as they are.
        [Theory]
        [InlineData("home", 0, "")]
        [InlineData("Reports", 0, "")]
        [InlineData("startup manager", -1, "StartupCommander.exe")]
        [InlineData("registry editor", -1, "RegMagic.exe")]
        [InlineData("programupdate", -1, "UpdaterUI.exe")]
        [InlineData("broken_shortcut_cleaner", 3, "BrokenShortcutCleanerUI.Windows.MainEntrance, BrokenShortcutCleanerUI")]
        [InlineData("registry_fixer", 3, "RegistryFixerUI.HostControl, RegistryFixerUI")]
        [InlineData("disk_spacesaver", 3, "SOLLATRA.MainUI, SOLLATRA")]
        [InlineData("program_optimizer", 1, "ProgramAcceleratorUI.Controls.HostControl, ProgramAcceleratorUI")]
        [InlineData("windows_optimizer", 1, "SystemTweakUI.Controls.HostControl, SystemTweakUI")]
        [InlineData("pc_analyzer", 1, "PCAnalyzerUI.HostControl, PCAnalyzerUI")]
        [InlineData("oneclickoptimize", 1, "oneclickoptimize")]
        [InlineData("oneclickprotect", 2, "oneclickprotect")]
        [InlineData("oneclickfix", 3, "oneclickfix")]
        [InlineData("undo-it", 3, "undo-it")]
        public void KnownIdGivesItsTabAndToolType(string id, int tab, string toolType)
        {
            Assert.True(Global.GetTabIndexAndParameters(id, out int tabIndex, out string type, out bool isExpired));
            Assert.Equal(tab, tabIndex);
            Assert.Equal(toolType, type);
            Assert.False(isExpired);
        }

        [Fact]
        public void UnknownIdIsRefused()
        {
            Assert.False(Global.GetTabIndexAndParameters("no_such_tool", out _, out string type, out _));
            Assert.Null(type);
        }
    }

    public class LoadStringTests
    {
        [Fact]
        public void TransformsApplyToTheResourceText()
        {
            Global.AppCulture = System.Globalization.CultureInfo.InvariantCulture;
            string product = Config.ProductName;

            Assert.Equal("&About " + product, Global.LoadString("IDS_ABOUT_TITLE"));
            Assert.Equal("About " + product, Global.LoadString("IDS_ABOUT_TITLE", LoadStringTransform.NoShortcut));
            Assert.Equal(("&About " + product).ToUpperInvariant(), Global.LoadString("IDS_ABOUT_TITLE", LoadStringTransform.Upper));
            Assert.Equal(("&About " + product).ToLowerInvariant(), Global.LoadString("IDS_ABOUT_TITLE", LoadStringTransform.Lower));
            Assert.Equal("Quick Scan", Global.LoadString("IDS_QUICK_SCAN", LoadStringTransform.Lower | LoadStringTransform.Title));
            Assert.Null(Global.LoadString("IDS_NO_SUCH_STRING"));
        }
    }
}

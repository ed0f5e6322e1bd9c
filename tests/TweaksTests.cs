using System.Globalization;
using SystemTweakUI.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SystemTweakUI System tweaks: only its resources can run under Mono (its logic types carry
    /// PresentationCore members and its engine needs a native DLL). The pending and applied counts
    /// are shown through these format strings, and check box values are compared with the
    /// Enabled/Disabled texts.
    /// </summary>
    public class TweaksTests
    {
        [Fact]
        public void Resources_LoadAndFormatTheCounts()
        {
            Assert.Contains("3", string.Format(Resources.IDS_CHANGESPENDING, 3));
            Assert.Contains("5", string.Format(Resources.ResourceManager.GetString("IDS_ITEMSCHANGES", CultureInfo.InvariantCulture), 5));
            Assert.False(string.IsNullOrEmpty(Resources.IDS_Enabled));
            Assert.NotEqual(Resources.IDS_Enabled, Resources.IDS_Disabled);
        }
    }
}

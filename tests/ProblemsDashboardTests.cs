using System.Globalization;
using System.Threading;
using DashboardData;
using ProblemsPageWPFUI.Classes;
using Xunit;

namespace ProblemsDashboardTests
{
    public class DashboardDataTests
    {
        [Fact]
        public void MemoryBarSharesAddUpToTheWhole()
        {
            SystemMemoryInfo info = SystemMemoryInfo.DataInstance;
            info.UpdateData();

            Assert.InRange(info.mProp_SystemMemoryCurrentUsedPercentage_int, 1, 100);
            Assert.Equal(100, info.mProp_SystemMemoryCurrentUsedPercentage_int + info.mProp_SystemMemoryCurrentFreePercentage_int);
        }
    }

    public class ProblemsPageTests
    {
        [Fact]
        public void GroupNamesAreTheUpperCasedResourceTexts()
        {
            // Upper-cased in the UI culture: Turkish dots the capital I, which tells the resource
            // text ("Security") from the enum name the method falls back to ("SECURITY").
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr-TR");
            try
            {
                Assert.Equal("SECURİTY", ProblemsPageWPFUI.Classes.ProblemGroupType.SECURITY.DisplayString());
                Assert.Equal("MAİNTENANCE", ProblemsPageWPFUI.Classes.ProblemGroupType.MAINTENANCE.DisplayString());
                // An engine id outside the enum has no text: its number names the group.
                Assert.Equal("5", ((ProblemsPageWPFUI.Classes.ProblemGroupType)5).DisplayString());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}

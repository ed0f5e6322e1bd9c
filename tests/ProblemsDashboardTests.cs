using DashboardData;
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
}

using System.Globalization;
using System.IO;
using System.Threading;
using SubscriptionTests;
using UpdaterUI;
using Xunit;

namespace UpdaterTests
{
    public class UpdaterTests
    {
        static UpdaterTests()
        {
            Global.AppCulture = CultureInfo.InvariantCulture;
        }

        [Theory]
        [InlineData(0UL, "0 bytes")]
        [InlineData(1023UL, "1,023 bytes")]
        [InlineData(1024UL, "1.00 KB")]
        [InlineData(1536UL, "1.50 KB")]
        [InlineData(1048575UL, "1,024.00 KB")]
        [InlineData(1048576UL, "1.00 MB")]
        [InlineData(1073741824UL, "1.00 GB")]
        [InlineData(1099511627776UL, "1.00 TB")]
        [InlineData(3298534883328UL, "3.00 TB")]
        public void FormatBytesPicksTheUnitAtEachBoundary(ulong bytes, string expected)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, Global.FormatBytes(bytes));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("antivirus", UpdateType.Antivirus)]
        [InlineData("AntiVirus", UpdateType.Antivirus)]
        [InlineData("PerformanceDefinitions", UpdateType.PerformanceDefinitions)]
        [InlineData("PERFORMANCEDEFINITIONS", UpdateType.PerformanceDefinitions)]
        [InlineData("product", UpdateType.Product)]
        [InlineData("", UpdateType.Product)]
        public void ProductUpdateMapsItsTypeString(string type, UpdateType expected)
        {
            var update = new ProductUpdate(1, type, "Name", "Description", "1.0", 0);

            Assert.Equal(expected, update.Type);
            Assert.Null(update.Size);
            Assert.Equal(UpdateState.Pending, update.CurrentState);
            Assert.Equal(UpdateState.Pending, update.PreviousState);
        }

        [Fact]
        public void AntivirusUpdateIsAntivirusAndShowsItsSize()
        {
            var update = new AntivirusUpdate(2, "Definitions", "Description", "2.0", 1536);

            Assert.Equal(UpdateType.Antivirus, update.Type);
            Assert.Equal(Global.FormatBytes(1536), update.Size);
            Assert.EndsWith("KB", update.Size);
        }

        [Fact]
        public void TheUpdaterReadsItsCultureFromProductCfg()
        {
            using (var temp = new TempFolder())
            {
                Assert.Equal("en", DomainRunner.Run(temp.Path, r => r.UpdaterCulture()));

                File.WriteAllText(Path.Combine(temp.Path, "Product.cfg"), "[Config]\r\nCulture=fr\r\n");
                Assert.Equal("fr", DomainRunner.Run(temp.Path, r => r.UpdaterCulture()));
            }
        }
    }
}

/*
 * Checks how program data reads when the licence and status modules are absent: an expired,
 * unauthenticated subscription and no found problems. Also checks that the property store proxy
 * keeps its values per scope. Each proxy is opened with a file, a key and a scope. It returns 0 on
 * success and a negative code for a missing name, and it is disposed before the next one opens the
 * same file.
 */
using System;
using System.IO;
using WPFData;
using Xunit;

namespace SharedDataTests
{
    public class ProgramDataTests
    {
        // No ASRIOP2.dll here: GSND cannot answer, so the subscription must read as expired the way
        // SystemSuite's expiry check tests it (state known, days left <= 0), never as unknown.
        [Fact]
        public void WithoutLicenceModuleSubscriptionReadsExpired()
        {
            // Refresh first, so Current's subscription fields come from this query.
            ProgramData.RefreshSerialNumberData();
            ProgramData data = ProgramData.Current;

            Assert.True(data.IsSubscriptionStateKnown && data.SubscriptionDaysLeft <= 0);
            Assert.Equal(0, data.SubscriptionDaysLeft);
            Assert.False(data.IsAuthenticated);
            Assert.Equal(0, data.MaxActivations);
            Assert.Equal(0, data.CurrentActivations);
        }

        [Fact]
        public void UpdateDataMarksScanOrFixAsRun()
        {
            ProgramData data = ProgramData.Current;
            // UpdateData is what sets the flag; before it, the flag reads false.
            Assert.False(data.HasUserRunScanOrFix);

            data.UpdateData();

            Assert.True(data.HasUserRunScanOrFix);
            Assert.Equal(0, data.ProblemsCount);	// no StatusMonitor.dll: no found problems
        }
    }

    public class PropMgrProxyTests : IDisposable
    {
        /// <summary>
        /// The test never creates this folder itself, so Dispose deletes it only if it exists.
        /// </summary>
        readonly string m_strDir = Path.Combine(Path.GetTempPath(), "SharedDataTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_strDir))
                Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void ValuesRoundTripPerScope()
        {
            string strFile = Path.Combine(m_strDir, "Settings.stg");
            for (uint scope = 0; scope <= 2; scope++)
            {
                // Each proxy is disposed before the next one opens the same file.
                using (CPropMgrProxy pm = new CPropMgrProxy())
                {
                    Assert.Equal(0, pm.OpenEx(strFile, "Key", scope));
                    Assert.Equal(0, pm.SetDWORD("Value", 10 + scope));
                    Assert.Equal(0, pm.SetString("Text", "scope " + scope));
                }
            }

            for (uint scope = 0; scope <= 2; scope++)
            {
                using (CPropMgrProxy pm = new CPropMgrProxy())
                {
                    pm.OpenEx(strFile, "Key", scope);
                    uint dwValue = 0;
                    string strValue = "";
                    Assert.Equal(0, pm.GetDWORD("Value", ref dwValue));
                    // Each scope reads back its own values, e.g. scope 1 gives 11 and "scope 1",
                    // so the three scopes under one key don't overwrite each other.
                    Assert.Equal(10 + scope, dwValue);
                    Assert.Equal(0, pm.GetString("Text", ref strValue));
                    Assert.Equal("scope " + scope, strValue);
                }
            }

            // Another key in the same file holds nothing yet.
            using (CPropMgrProxy pm = new CPropMgrProxy())
            {
                pm.OpenEx(strFile, "OtherKey", 0);
                uint dwValue = 99;
                // A failed read leaves the ref argument as it was, still 99.
                Assert.True(pm.GetDWORD("Value", ref dwValue) < 0);
                Assert.Equal(99u, dwValue);
            }
        }

        [Fact]
        public void MissingOrRemovedNameLeavesRefValueUnchanged()
        {
            using (CPropMgrProxy pm = new CPropMgrProxy())
            {
                pm.OpenEx(Path.Combine(m_strDir, "Settings.stg"), "Key", 0);
                uint dwValue = 7;
                string strValue = "unchanged";
                Assert.True(pm.GetDWORD("Missing", ref dwValue) < 0);
                Assert.True(pm.GetString("Missing", ref strValue) < 0);
                Assert.Equal(7u, dwValue);
                Assert.Equal("unchanged", strValue);

                pm.SetDWORD("Value", 1);
                // Once removed, the name reads as missing again.
                Assert.Equal(0, pm.RemoveName("Value"));
                Assert.True(pm.GetDWORD("Value", ref dwValue) < 0);
                Assert.Equal(7u, dwValue);
            }
        }
    }
}

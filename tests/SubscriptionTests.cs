/*
 * Tests the subscription reminder, the new-account country list and the reminder's culture
 * setting. TempFolder makes a unique folder, and DomainRunner.Run starts an AppDomain based there,
 * creates a runner inside it, points assembly loading back to the test output folder, calls the
 * callback and unloads the domain. The callback returns only strings or string arrays, so results
 * cross the domain boundary as copies. Tests that depend on ProgramData.Current or on Product.cfg
 * go through a runner so each case starts with fresh static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using BELVIVEL.Common;
using SubscriptionReminder;
using SubscriptionUI.ClassObjects;
using Xunit;

namespace SubscriptionTests
{
    /// <summary>
    /// Runs code in a fresh AppDomain whose base folder is a temp folder, so Settings (read through
    /// a ProductSettingsProvider from Product.cfg in the base folder) and ProgramData.Current start
    /// anew; assemblies still load from the test output folder.
    /// </summary>
    public class DomainRunner : MarshalByRefObject
    {
        /// <summary>
        /// Set by Init inside the child domain; the AssemblyResolve handler reads it there.
        /// </summary>
        string m_strBinDir;

        public static T Run<T>(string strBaseDir, Func<DomainRunner, T> call)
        {
            // Taken in the calling domain, because the child domain's base folder is the temp
            // folder and holds no assemblies.
            string strBinDir = Path.GetDirectoryName(typeof(DomainRunner).Assembly.Location);
            AppDomain domain = AppDomain.CreateDomain("SubscriptionTests_" + Guid.NewGuid().ToString("N"), null,
                new AppDomainSetup { ApplicationBase = strBaseDir });
            try
            {
                // Loads by file path, since the temp base folder has no copy. DomainRunner is a
                // MarshalByRefObject, so runner is a proxy and its methods run in the child
                // domain.
                var runner = (DomainRunner)domain.CreateInstanceFromAndUnwrap(typeof(DomainRunner).Assembly.Location, typeof(DomainRunner).FullName);
                // Must precede call, or assemblies the callback needs would not resolve from the
                // temp base folder.
                runner.Init(strBinDir);
                return call(runner);
            }
            finally
            {
                // Unloading in finally discards the domain's settings and ProgramData even when
                // call throws.
                AppDomain.Unload(domain);
            }
        }

        public void Init(string strBinDir)
        {
            m_strBinDir = strBinDir;
            // Tries name.dll, then name.exe, in the bin folder; returning null lets the load fail
            // as it normally would.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string strName = new AssemblyName(e.Name).Name;
                foreach (string strExt in new[] { ".dll", ".exe" })
                {
                    string strPath = Path.Combine(m_strBinDir, strName + strExt);
                    if (File.Exists(strPath))
                        return Assembly.LoadFrom(strPath);
                }
                return null;
            };
        }

        public string ReminderCulture()
        {
            return SubscriptionReminder.Properties.Settings.Default.Culture;
        }

        public string UpdaterCulture()
        {
            return UpdaterUI.Properties.Settings.Default.Culture;
        }

        /// <summary>
        /// Gives ProgramData the days left GSND would report, then builds the reminder's view model.
        /// </summary>
        public string[] ReminderTexts(int nDaysLeft)
        {
            // Sets the property by reflection on the child domain's ProgramData.Current, so the
            // value never reaches other tests.
            typeof(WPFData.ProgramData).GetProperty("SubscriptionDaysLeft").SetValue(WPFData.ProgramData.Current, nDaysLeft);
            var vm = new SubscriptionReminderViewModel();
            return new[] { vm.MainText, vm.SubText };
        }
    }

    public class TempFolder : IDisposable
    {
        /// <summary>
        /// The field's name hides System.IO.Path, hence the full qualification; the Guid makes each
        /// instance's folder unique.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SubscriptionTests_" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            // The Exists check keeps a second Dispose from throwing; the recursive delete also
            // removes any Product.cfg a test wrote.
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }

    public class SubscriptionReminderTests
    {
        static string Text(string strId)
        {
            return Global.LoadString(strId, LoadStringTransform.None);
        }

        // No ASRIOP2.dll here: WPFData reads the subscription as expired (0 days), so the reminder
        // must say expired and offer renewal first.
        [Fact]
        public void WithoutLicenceModuleTheReminderShowsExpiredTexts()
        {
            var vm = new SubscriptionReminderViewModel();

            // The main text is expected with 0 formatted in.
            Assert.Equal(string.Format(Text("IDS_EXPIRED"), 0), vm.MainText);
            Assert.Equal(Text("IDS_EXPIRED_MESSAGE"), vm.SubText);
            Assert.Equal(new[] { Text("IDS_RENEW_NOW"), Text("IDS_RENEW_LATER") }, vm.ComboOptions);
            Assert.Equal(Text("IDS_RENEW_NOW"), vm.ComboSelection);
            // The product placeholder must have been replaced in the text.
            Assert.DoesNotContain("%PRODUCT%", vm.MainText);
        }

        [Theory]
        [InlineData(1, "IDS_EXPIRES_SINGULAR", 1, "IDS_EXPIRES_MESSAGE")]
        [InlineData(5, "IDS_EXPIRES_PLURAL", 5, "IDS_EXPIRES_MESSAGE")]
        [InlineData(-1, "IDS_EXPIRED_SINGULAR", 1, "IDS_EXPIRED_MESSAGE")]
        [InlineData(-3, "IDS_EXPIRED_PLURAL", 3, "IDS_EXPIRED_MESSAGE")]
        public void TheReminderPicksTheTextForTheDaysLeft(int nDaysLeft, string strMainId, int nShown, string strSubId)
        {
            using (var temp = new TempFolder())
            {
                // Each case gets its own domain because ProgramData.Current is shared static
                // state.
                string[] texts = DomainRunner.Run(temp.Path, r => r.ReminderTexts(nDaysLeft));

                // nShown is the absolute days left: -3 expects IDS_EXPIRED_PLURAL formatted with
                // 3.
                Assert.Equal(string.Format(Text(strMainId), nShown), texts[0]);
                Assert.Equal(Text(strSubId), texts[1]);
            }
        }

        [Fact]
        public void TheReminderReadsItsCultureFromProductCfg()
        {
            using (var temp = new TempFolder())
            {
                // With no Product.cfg the culture is "en"; the second check needs a new domain,
                // which reads Product.cfg afresh.
                Assert.Equal("en", DomainRunner.Run(temp.Path, r => r.ReminderCulture()));

                File.WriteAllText(System.IO.Path.Combine(temp.Path, "Product.cfg"), "[Config]\r\nCulture=de\r\n");
                Assert.Equal("de", DomainRunner.Run(temp.Path, r => r.ReminderCulture()));
            }
        }
    }

    public class SubscriptionWizardTests
    {
        // NewUserControl fills its country list from ./countries.xml the way this reads it; each
        // code goes into INTEROP_REGISTRATIONDATA.sCountry (4 chars with the null) and exactly one
        // entry is preselected.
        [Fact]
        public void CountriesXmlLoadsAsTheNewAccountStepReadsIt()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document loads no external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(Path.Combine(Path.GetDirectoryName(typeof(DataManager).Assembly.Location), "countries.xml"));
            XmlNode[] nodes = doc.SelectNodes("//country").Cast<XmlNode>().ToArray();

            Assert.NotEmpty(nodes);
            // A code of at most three characters fits the four-character field with its
            // terminator.
            Assert.All(nodes, n => Assert.InRange(n.Attributes["code"].InnerText.Length, 1, 3));
            Assert.Single(nodes, n => n.InnerText == "United States");
        }
    }
}

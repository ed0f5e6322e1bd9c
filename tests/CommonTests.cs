/*
 * Tests WPFCommon's helpers for configuration, INI files, settings, byte-size text, the antivirus
 * definitions version and background tasks. Tests that need an install folder go through
 * RunInstalled, which prepares the folder, runs a delegate in a new AppDomain and brings back the
 * values that delegate passed to Result, as strings. The other tests call the helpers directly in
 * the temp folder that the constructor creates and Dispose deletes. xUnit makes a new instance for
 * each test, so each test gets its own folder.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BELVIVEL.Common;
using Xunit;

namespace Tests
{
	/// <summary>
	/// WPFCommon: Config, IniFile, ProductSettingsProvider, StringFormat, AntiVirusInfo. Config reads
	/// Product.cfg beside WPFCommon.dll once per AppDomain, so each case that needs an install folder runs
	/// in a fresh AppDomain based on a temp folder holding copies of WPFCommon.dll, this assembly and the
	/// INI stand-in.
	/// </summary>
	public class CommonTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));

		public CommonTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Copies WPFCommon.dll, this test assembly (the new domain must load it to run the
		/// delegate's method) and libkernel32.so into dir. Product.cfg is written only when lines
		/// are given, so the defaults test sees no file. The domain is unloaded even when step
		/// throws. Call this at most once per test: File.Copy without overwrite throws when the
		/// files are already in dir.
		/// </summary>
		private string[] RunInstalled(CrossAppDomainDelegate step, params string[] productCfg)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string file in new[] { "WPFCommon.dll", "Tests.dll", "libkernel32.so" })
				File.Copy(Path.Combine(bin, file), Path.Combine(dir, file));
			if (productCfg.Length > 0)
				File.WriteAllLines(Path.Combine(dir, "Product.cfg"), productCfg);

			AppDomain domain = AppDomain.CreateDomain("install", null, new AppDomainSetup { ApplicationBase = dir });
			try
			{
				domain.DoCallBack(step);
				// This is null when step never called Result.
				return (string[])domain.GetData("result");
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		/// <summary>
		/// Values are converted with the invariant culture, so a bool reads True and numbers carry
		/// no local separators. Strings pass through unchanged, and null becomes an empty string.
		/// </summary>
		private static void Result(params object[] values)
		{
			AppDomain.CurrentDomain.SetData("result", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray());
		}

		[Fact]
		public void Config_ReadsProductCfgBesideTheAssembly()
		{
			string[] r = RunInstalled(() => Result(Config.InstallDir, Config.ProductName, Config.Company, Config.MainExe, Config.MainProcessName, Config.RegKey, Config.HelpFile, Config.IsPortable, Config.UserDataFolder),
				"[Config]", "Product=Tool", "ProductName=Tool Pro", "company=Maker", "MainExe=ToolMain.exe", "IsPortable=True", "AppDataPath=" + Path.Combine(dir, "data"));

			// The expected values trace the rules: MainExe and HelpFile sit under dir,
			// MainProcessName is MainExe without .exe, and HelpFile and RegKey use Product (Tool),
			// not ProductName. The lower-case "company" key still fills Company.
			Assert.Equal(new[] { dir, "Tool Pro", "Maker", Path.Combine(dir, "ToolMain.exe"), "ToolMain", Path.Combine("Software", "Maker", "Tool"), Path.Combine(dir, "Tool.chm"), "True", Path.Combine(dir, "data") }, r);
		}

		[Fact]
		public void Config_WithoutProductCfg_GivesTheDefaults()
		{
			string[] r = RunInstalled(() => Result(Config.Product, Config.ProductName, Config.ShortcutName, Config.CompanyNameEx, Config.MainExe, Config.MainProcessName, Config.RegKey, Config.Culture, Config.IsPortable));

			// With no Product.cfg, every value is a built-in default. MainExe still sits beside
			// WPFCommon.dll, and Culture is empty.
			Assert.Equal(new[] { "SystemSuite", "SystemSuite", "SystemSuite Professional.lnk", "Telranix Software", Path.Combine(dir, "SystemSuite.exe"), "SystemSuite", Path.Combine("Software", "Telranix", "SystemSuite"), "", "False" }, r);
		}

		[Fact]
		public void IniFile_WritesReadsAndDeletesKeysAndSections()
		{
			string path = Path.Combine(dir, "Product.cfg");
			// The comment line must survive all the writes and deletes below; the last assert
			// checks this.
			File.WriteAllText(path, "; kept\r\n[Config]\r\nProduct = Tool\r\n");
			var ini = new IniFile(path);

			Assert.True(ini.Write("Config", "Count", 7));
			Assert.True(ini.Write("Other", "Name", "x"));
			// Section and key differ from Config/Product only in case, so this overwrites that
			// value instead of adding a key, as the Read and GetKeys checks show.
			Assert.True(ini.Write("config", "PRODUCT", "Tool2"));

			Assert.Equal("Tool2", ini.Read("CONFIG", "product"));
			Assert.Equal(7, ini.Read<int>("Config", "Count"));
			Assert.Equal("x", IniFile.Read(path, "Other", "Name"));
			Assert.Equal(new[] { "Config", "Other" }, ini.GetSections());
			// Keys keep their order in the file and their first spelling: Product from the file,
			// then Count.
			Assert.Equal(new[] { "Product", "Count" }, ini.GetKeys("Config"));

			Assert.True(ini.DeleteKey("Config", "Count"));
			Assert.True(ini.DeleteSection("Other"));
			Assert.Equal("gone", ini.Read("Config", "Count", "gone"));
			Assert.Equal(new[] { "Config" }, ini.GetSections());
			Assert.Equal("; kept", File.ReadAllLines(path)[0]);
		}

		[Fact]
		public void IniFile_MissingOrUnconvertibleValues_GiveTheDefault()
		{
			var ini = new IniFile(Path.Combine(dir, "none.cfg"));
			Assert.Equal("def", ini.Read("Config", "Product", "def"));
			Assert.Equal(5, ini.Read("Config", "Count", 5));

			ini = new IniFile(Path.Combine(dir, "Product.cfg"));
			ini.Write("Config", "Count", "many");
			// "many" cannot convert to int, so the default comes back and nothing is thrown.
			Assert.Equal(5, ini.Read("Config", "Count", 5));
		}

		[Fact]
		public void IniFile_LongValuesAndLists_AreReadWhole()
		{
			var ini = new IniFile(Path.Combine(dir, "Product.cfg"));
			// A 300-character value and 60 sections must come back whole and in the order they
			// were written, SKey0 to SKey59.
			string value = new string('v', 300);
			string[] keys = Enumerable.Range(0, 60).Select(i => "Key" + i).ToArray();
			foreach (string key in keys)
				ini.Write("S" + key, key, value);

			Assert.Equal(value, ini.Read("SKey0", "Key0"));
			Assert.Equal(keys.Select(k => "S" + k), ini.GetSections());
		}

		[Fact]
		public void ProductSettingsProvider_ReadsAppAndUserFiles_AndSavesUserSettings()
		{
			Directory.CreateDirectory(Path.Combine(dir, "user"));
			string[] r = RunInstalled(() =>
			{
				// Culture is application-scoped and comes from [Config] in the install's
				// Product.cfg. Runs is user-scoped, starts at its default of 0 and is saved under
				// section Tool in UserDataFolder's Product.cfg. The expected "de", "0", "3", "3"
				// traces this, with a fresh ToolSettings reading 3 back.
				var settings = new ToolSettings();
				string culture = settings.Culture;
				int before = settings.Runs;
				settings.Runs = 3;
				settings.Save();
				Result(culture, before, new ToolSettings().Runs, IniFile.Read(Path.Combine(Config.UserDataFolder, "Product.cfg"), "Tool", "Runs"));
			}, "[Config]", "Culture=de", "AppDataPath=" + Path.Combine(dir, "user"));

			Assert.Equal(new[] { "de", "0", "3", "3" }, r);
		}

		[Fact]
		public void ProductSettingsProvider_SavesUserSettings_WhenTheUserFolderIsMissing()
		{
			string[] r = RunInstalled(() =>
			{
				var settings = new ToolSettings();
				settings.Runs = 3;
				settings.Save();
				Result(new ToolSettings().Runs);
			}, "[Config]", "AppDataPath=" + Path.Combine(dir, "user"));

			Assert.Equal(new[] { "3" }, r);
		}

		[Theory]
		[InlineData(0ul, 2, "0 Bytes")]
		[InlineData(1023ul, 2, "1,023 Bytes")]
		[InlineData(1536ul, 2, "1.50 KB")]
		[InlineData(5ul << 30, 1, "5.0 GB")]
		[InlineData(2048ul << 40, 2, "2,048.00 TB")]
		public void StringFormat_ByteSizes_UseTheLargestUnitReached(ulong bytes, int decimals, string expected)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// The expected strings use invariant separators. The culture is swapped for the call
			// and restored in finally, even when the assert fails.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				// Worked values: 1536 is 1.5 times 1024, giving "1.50 KB". 5 << 30 is 5 GB. 2048
				// << 40 stays in TB, the largest unit, giving "2,048.00 TB". Below 1024, bytes are
				// shown with no decimals.
				Assert.Equal(expected, StringFormat.GetDisplayableByteSize_string(bytes, decimals));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void AntiVirusInfo_ReadsTheDefinitionsVersionFile()
		{
			Directory.CreateDirectory(Path.Combine(dir, "Antivirus", "Definitions"));
			// Only the first line is expected to count: the version before the comma and the
			// timestamp after it.
			File.WriteAllLines(Path.Combine(dir, "Antivirus", "Definitions", "DefVer.txt"), new[] { "140819-0,2014-08-20 07:44:14", "150101-0,2015-01-01 00:00:00" });

			string[] r = RunInstalled(() =>
			{
				bool ok = AntiVirusInfo.WhatThreatDefVersionIsInstalled(out string version, out string date);
				Result(ok, version, date);
			});

			// The date is compared as DateTime.ToString() in the current culture.
			Assert.Equal(new[] { "True", "140819-0", new DateTime(2014, 8, 20, 7, 44, 14).ToString() }, r);
		}

		[Theory]
		[InlineData(null)]
		[InlineData("no comma here")]
		public void AntiVirusInfo_MissingOrBadFile_ReturnsFalse(string line)
		{
			if (line != null)
			{
				Directory.CreateDirectory(Path.Combine(dir, "Antivirus", "Definitions"));
				File.WriteAllText(Path.Combine(dir, "Antivirus", "Definitions", "DefVer.txt"), line);
			}

			string[] r = RunInstalled(() =>
			{
				bool ok = AntiVirusInfo.WhatThreatDefVersionIsInstalled(out string version, out string date);
				Result(ok, version, date);
			});

			// Result turns null into an empty string, so this passes whether the out values are
			// null or empty.
			Assert.Equal(new[] { "False", "", "" }, r);
		}

		// The dashboard widgets stop their loading task when they unload and start another when
		// they come back: the task started after a waited shutdown gets a live, uncancelled token.
		[Fact]
		public void BackgroundTaskRestartsAfterWaitedShutdown()
		{
			var task = new BackgroundTask();
			CancellationToken first = task.Tasks_CancellationToken;
			// The task loops until the first token is cancelled, and gets that same token from
			// StartNew.
			task.Background_Task = Task.Factory.StartNew(() => { while (!first.IsCancellationRequested) Thread.Sleep(5); }, first);

			// This waits up to 5000 ms for the task to stop.
			task.ShutdownBackgroundThreads(true, 5000);

			Assert.True(first.IsCancellationRequested);
			Assert.False(task.IsBackgroundTaskRunning());
			// After the shutdown, the property is expected to return a new, uncancelled token
			// rather than the cancelled first one.
			Assert.False(task.Tasks_CancellationToken.IsCancellationRequested);
		}
	}

	/// <summary>
	/// A settings class kept by ProductSettingsProvider, as the parts' Properties.Settings are.
	/// </summary>
	[SettingsProvider(typeof(ProductSettingsProvider))]
	public sealed class ToolSettings : ApplicationSettingsBase
	{
		/// <summary>
		/// SettingsDescription names the INI section, as the tests above expect: Config for Culture
		/// and Tool for Runs.
		/// </summary>
		[ApplicationScopedSetting, DefaultSettingValue("en"), SettingsDescription("Config")]
		public string Culture
		{
			get { return (string)this["Culture"]; }
		}

		[UserScopedSetting, DefaultSettingValue("0"), SettingsDescription("Tool")]
		public int Runs
		{
			get { return (int)this["Runs"]; }
			set { this["Runs"] = value; }
		}
	}
}

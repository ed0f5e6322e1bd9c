using System;
using System.IO;
using System.Reflection;



using System.Configuration;

namespace BELVIVEL.Common
{
	/// <summary>
	/// Every field is read once, in the static constructor, from Product.cfg next to this assembly.
	/// A missing file or key yields the defaults given here.
	/// </summary>
	public static class Config
	{
		public static readonly string InstallDir;	// Application installation directory
		public static readonly string ConfigFile;   // Configuration file (.cfg)
		public static readonly IniFile IniFile;		// IniFile for config file

		public static readonly string Section;				// Section name
		public static readonly string Product;				// Product folder name
		public static readonly string ProductName;			// Product name
		public static readonly string ShortcutName;			// Shortcut name
        public static readonly string Company;				// Company folder name
        public static readonly string CompanyNameEx;		// Company name (Extra info)
		public static readonly string AppDataPath;			// AppData path
		public static readonly string UserDataFolder;		// AppData path
		public static readonly string LocalDataFolder;		// AppData path
		public static readonly string InterAppDataPath;		// InterAppData path
		public static readonly string HelpFile;				// Help file path
		public static readonly string MainExe;				// Main exe path
		public static readonly string MainProcessName;		// Main process name (without extension)
		public static readonly string RegKey;				// Registry key path
		public static readonly string InterAppRegKey;		// InterAppData registry key path
		public static readonly bool IsPortable;				// Portable installation flag

		public static readonly string Culture;				// Choose here to override the Culture, default is to use the OS


		static Config()
		{
			// Setup variables

			InstallDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			ConfigFile = Path.Combine(InstallDir, "Product.cfg");
			// IniFile must exist before any GetValue call below, because they all read through it.
			IniFile = new IniFile(ConfigFile);

			// Section must be set before the two-argument GetValue calls, which read from it.
			Section = "Config";
			Product = GetValue("Product", "SystemSuite");
			ProductName = GetValue("ProductName", "SystemSuite");
			ShortcutName = GetValue("ShortcutName", "SystemSuite Professional.lnk");
			Company = GetValue("Company", "Telranix");
			CompanyNameEx = GetValue("CompanyName", "Telranix Software");
			// The same AppDataPath key is joined to three roots: all users, roaming user and local
			// user. With no key, each gets Telranix\SystemSuite appended.
			AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
			UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
			LocalDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
			InterAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetValue("InterAppDataPath", Path.Combine(Company, "Common")));
			HelpFile = Path.Combine(InstallDir, GetValue("HelpFile", Product + ".chm"));
			MainExe = Path.Combine(InstallDir, GetValue("MainExe", Product + ".exe"));
			// MainExe may be given with or without .exe; for example, SystemSuite.exe gives
			// SystemSuite. Replace removes every occurrence of ".exe", not just a trailing one.
			MainProcessName = GetValue("MainExe", Product).Replace(".exe", "");
			// Gives a path with no hive, such as Software\Telranix\SystemSuite.
			RegKey = Path.Combine("Software", GetValue("RegKey", Path.Combine(Company, Product)));
			InterAppRegKey = Path.Combine("Software", GetValue("InterAppRegKey", Path.Combine(Company, "Common")));
			// An empty value means the OS culture is used.
			Culture = GetValue("Culture", "");
			// Converted by Convert.ChangeType, so only True or False spellings convert. Anything
			// else falls back to false.
			IsPortable = GetValue<bool>("IsPortable", false);
			
		}

		public static string GetValue(string strSection, string strKey, string strDefault = "")
		{
			return IniFile.Read(strSection, strKey, strDefault);
		}

		public static T GetValue<T>(string strSection, string strKey, T tDefault = default(T))
		{
			return IniFile.Read<T>(strSection, strKey, tDefault);
		}

		public static string GetValue(string strKey, string strDefault = "")
		{
			return IniFile.Read(Section, strKey, strDefault);
		}

		public static T GetValue<T>(string strKey, T tDefault = default(T))
		{
			return IniFile.Read<T>(Section, strKey, tDefault);
		}
	}
}

/*
 * Exposes product settings read once, at type initialization, from Product.cfg in the folder of
 * the executing assembly, mostly from its [Config] section. Static fields initialize in textual
 * order, and the file depends on it: IniFile must exist before any GetValue call, Section must be
 * set before the section-less GetValue overloads run, and Company and Product feed the defaults of
 * the path and registry fields below them. Moving Section below Product, for example, would make
 * Product read with a null section and throw.
 */
using System;
using System.IO;
using System.Reflection;

namespace UpdaterUI
{
    public static class Config
    {
        /// <summary>
        /// Overloads without a section read from Section; typed overloads convert through
        /// IniFile.Read&lt;T&gt;, which returns the default when conversion fails.
        /// </summary>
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

        public static readonly string InstallDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static readonly string ConfigFile = Path.Combine(InstallDir, "Product.cfg");
        public static readonly IniFile IniFile = new IniFile(ConfigFile);

        public static readonly string Section = "Config";
        public static readonly string Product = GetValue("Product", "SystemSuite");
        public static readonly string ProductName = GetValue("ProductName", "SystemSuite");
        public static readonly string Company = GetValue("Company", "Telranix");
        public static readonly string CompanyNameEx = GetValue("CompanyName", "Telranix Software");
        /// <summary>
        /// AppDataPath is relative, e.g. the default "Telranix\SystemSuite". The next two folders
        /// reuse the same key under roaming and local AppData. An absolute value replaces the
        /// special folder, as Path.Combine returns it unchanged.
        /// </summary>
        public static readonly string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
        public static readonly string UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
        public static readonly string LocalDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), GetValue("AppDataPath", Path.Combine(Company, Product)));
        public static readonly string InterAppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GetValue("InterAppDataPath", Path.Combine(Company, "Common")));
        /// <summary>
        /// The help file sits in the install folder unless configured as an absolute path, which
        /// Path.Combine returns unchanged.
        /// </summary>
        public static readonly string HelpFile = Path.Combine(Config.InstallDir, GetValue("HelpFile", Product + ".chm"));
        public static readonly string MainExe = GetValue("MainExe", Product + ".exe");
        /// <summary>
        /// Drops ".exe" with a case-sensitive Replace, e.g. "App.exe" becomes "App" while "App.EXE"
        /// is left unchanged.
        /// </summary>
        public static readonly string MainProcessName = MainExe.Replace(".exe", "");
        public static readonly string MainExePath = Path.Combine(Config.InstallDir, MainExe);
        /// <summary>
        /// Relative key such as "Software\Telranix\SystemSuite"; no registry hive is chosen here.
        /// </summary>
        public static readonly string RegKey = Path.Combine("Software", GetValue("RegKey", Path.Combine(Company, Product)));
        public static readonly string InterAppRegKey = Path.Combine("Software", GetValue("InterAppRegKey", Path.Combine(Company, "Common")));
        /// <summary>
        /// Empty by default, in which case callers such as Url fall back to the UI culture's
        /// two-letter code.
        /// </summary>
        public static readonly string Culture = GetValue("Culture", "");
        /// <summary>
        /// A value that Convert.ChangeType cannot turn into bool, such as "yes", yields false.
        /// </summary>
        public static readonly bool IsPortable = GetValue<bool>("IsPortable", false);
    }
}

/*
 * Stores .NET application settings in two INI files named Product.cfg: one in the application base
 * directory and one in a per-user folder under roaming AppData. Reads take the application file's
 * value, with the property default as fallback, and for user-scoped properties let the user file
 * override it; writes send only changed values, user-scoped ones to the user file and the rest to
 * the application file. Each property's section is its SettingsDescriptionAttribute text when
 * present, else the provider's section.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;

namespace UpdaterUI
{
    public class ProductSettingsProvider : SettingsProvider
    {
        private string Section;
        private IniFile AppFile;
        private IniFile UserFile;

        public ProductSettingsProvider(string strSection)
        {
            Section = strSection == null ? "Config" : strSection;
            // The user folder comes from the [Config] section of the application file whatever
            // section the provider was given, and the file is found via the AppDomain base
            // directory rather than the assembly location.
            AppFile = new IniFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Product.cfg"));

            string strProduct = AppFile.Read("Config", "Product", "SystemSuite");
            string strCompany = AppFile.Read("Config", "Company", "Telranix");
            string strAppDataPath = AppFile.Read("Config", "AppDataPath", Path.Combine(strCompany, strProduct));
            string strUserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), strAppDataPath);
            UserFile = new IniFile(Path.Combine(strUserDataFolder, "Product.cfg"));
        }

        public ProductSettingsProvider() : this(null)
        {
        }

        /// <summary>
        /// The name passed in is ignored; the provider always registers under ApplicationName, the
        /// type's full name.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(ApplicationName, config);
        }

        public override string ApplicationName
        {
            get { return GetType().FullName; }
            set { /* Do nothing */ }
        }

        public override System.Configuration.SettingsPropertyValueCollection GetPropertyValues(System.Configuration.SettingsContext oSettingsContext, System.Configuration.SettingsPropertyCollection oSettingsPropertyCollection)
        {
            var oCollection = new SettingsPropertyValueCollection();

            foreach (SettingsProperty oProperty in oSettingsPropertyCollection)
            {
                var oDescription = oProperty.Attributes[typeof(SettingsDescriptionAttribute)] as SettingsDescriptionAttribute;
                string strSection = oDescription == null ? Section : oDescription.Description;
                // Example: a user-scoped property with "800" in the application file and "1024" in
                // the user file reads as "1024"; without a user entry it reads "800".
                string strValue = AppFile.Read(strSection, oProperty.Name, oProperty.DefaultValue.ToString());

                if (oProperty.Attributes[typeof(UserScopedSettingAttribute)] is UserScopedSettingAttribute)
                {
                    strValue = UserFile.Read(strSection, oProperty.Name, strValue);
                }

                var oValue = new SettingsPropertyValue(oProperty);
                // Marked clean so that values just read are not written back by SetPropertyValues
                // unless changed.
                oValue.IsDirty = false;
                oValue.SerializedValue = strValue;
                oCollection.Add(oValue);
            }

            return oCollection;
        }

        public override void SetPropertyValues(System.Configuration.SettingsContext oSettingsContext, System.Configuration.SettingsPropertyValueCollection oSettingsPropertyValueCollection)
        {
            foreach (SettingsPropertyValue oValue in oSettingsPropertyValueCollection)
            {
                if (oValue.IsDirty)
                {
                    var oDescription = oValue.Property.Attributes[typeof(SettingsDescriptionAttribute)] as SettingsDescriptionAttribute;
                    string strSection = oDescription == null ? Section : oDescription.Description;
                    // Line breaks are removed because an INI value has to fit on one line.
                    string strValue = oValue.SerializedValue.ToString().Replace("\r\n", "");
                    var oUserScoped = oValue.Property.Attributes[typeof(UserScopedSettingAttribute)] as UserScopedSettingAttribute;

                    if (oUserScoped == null)
                    {
                        AppFile.Write(strSection, oValue.Name, strValue);
                    }
                    else
                    {
                        UserFile.Write(strSection, oValue.Name, strValue);
                    }
                }
            }
        }
    }
}

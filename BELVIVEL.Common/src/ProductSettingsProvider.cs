/*
 * Stores .NET application settings in INI files rather than XML config files. Application-scoped
 * values come from Product.cfg beside the executable; user-scoped values are read from a
 * Product.cfg under the roaming AppData folder, falling back to the application file and then to
 * the property's default value. A property's SettingsDescriptionAttribute, if present, names its
 * INI section; otherwise the section given to the constructor is used.
 */
using System;
using System.Configuration;
using System.IO;




namespace BELVIVEL.Common
{
	public class ProductSettingsProvider : SettingsProvider
	{
		private string Section;
		private IniFile AppFile;
		private IniFile UserFile;
		private string UserDataFolder;

		public ProductSettingsProvider(string strSection)
		{
			// Setup variables
			Section = strSection ?? "Config";
			// The file location follows the AppDomain base directory, not the working directory.
			AppFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Product.cfg"));

			// Setup UserFile
			string strProduct = AppFile.Read("Config", "Product", "SystemSuite");
			string strCompany = AppFile.Read("Config", "Company", "Telranix");
			string strAppDataPath = AppFile.Read("Config", "AppDataPath", Path.Combine(strCompany, strProduct));
			string strUserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), strAppDataPath);
			UserDataFolder = strUserDataFolder;
			UserFile = new IniFile(Path.Combine(strUserDataFolder, "Product.cfg"));
		}

		public ProductSettingsProvider() : this(null) 
        { 
        }

		/// <summary>
		/// The name supplied by the settings system is ignored; the provider registers under
		/// ApplicationName, which is its type's full name.
		/// </summary>
		public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
		{
			// Call base
			base.Initialize(ApplicationName, config);
		}

		public override string ApplicationName
		{
			get { return this.GetType().FullName; }
			set { }
		}

		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext oSettingsContext, SettingsPropertyCollection oSettingsPropertyCollection)
		{
			var collection = new SettingsPropertyValueCollection();

			// Iterate through the properties that are passed in by the caller.
			foreach (SettingsProperty property in oSettingsPropertyCollection)
			{
				var attribute = property.Attributes[typeof(SettingsDescriptionAttribute)] as SettingsDescriptionAttribute;
				string strSection = attribute == null ? Section : attribute.Description;
				// Values are layered: the property default is overridden by Product.cfg, then for
				// user-scoped settings by the user's file. Example: default "5", app file "7", no
				// user entry gives "7".
				string strDefault = AppFile.Read(strSection, property.Name, property.DefaultValue.ToString());

				if (property.Attributes[typeof(UserScopedSettingAttribute)] is UserScopedSettingAttribute)
					strDefault = UserFile.Read(strSection, property.Name, strDefault);

				SettingsPropertyValue spv = new SettingsPropertyValue(property);
				spv.IsDirty = false;
				// Only the serialized text is set; the settings runtime converts it to the
				// property type when the value is read.
				spv.SerializedValue = strDefault;

				collection.Add(spv);
			}

			return collection;
		}

		public override void SetPropertyValues(SettingsContext oSettingsContext, SettingsPropertyValueCollection oSettingsPropertyValueCollection)
		{
			// Iterate through the settings to be stored
			foreach (SettingsPropertyValue propval in oSettingsPropertyValueCollection)
			{
				if (propval.IsDirty)
				{
					var attribute = propval.Property.Attributes[typeof(SettingsDescriptionAttribute)] as SettingsDescriptionAttribute;
					string strSection = attribute == null ? Section : attribute.Description;
					// Line breaks are stripped because an INI value must fit on one line; this can
					// change multi-line serialized values such as XML.
					string strValue = propval.SerializedValue.ToString().Replace("\r\n", "");
					UserScopedSettingAttribute attribUser = propval.Property.Attributes[typeof(UserScopedSettingAttribute)] as UserScopedSettingAttribute;

					if (attribUser == null)
						AppFile.Write(strSection, propval.Name, strValue);
					else
					{
						// The roaming folder may not exist yet, and the profile API does not
						// create missing folders.
						Directory.CreateDirectory(UserDataFolder);
						UserFile.Write(strSection, propval.Name, strValue);
					}
				}
			}
		}
	}
}

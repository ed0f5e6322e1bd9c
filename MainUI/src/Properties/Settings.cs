/*
 * Exposes the MainUI settings as typed properties over the indexer of ApplicationSettingsBase,
 * with storage routed through the SettingsProvider attribute to MainUISettingsProvider. The four
 * application-scoped values are read-only. The window's maximized state and bounds are user-scoped
 * and writable, and keeping changes to them needs a Save call on the base class.
 */
using System.Configuration;
using System.Diagnostics;
using BELVIVEL.Common;

namespace MainUI.Properties
{
	/// <summary>
	/// Application-scoped values come from Product.cfg beside the exe, user-scoped ones from the
	/// user's Product.cfg, in section [MainUI].
	/// </summary>
	[SettingsProvider(typeof(MainUISettingsProvider))]
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the single shared instance so that access to its values is
		/// synchronized, and every caller reaches it through Default.
		/// </summary>
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
		public bool AllowsTransparency
		{
			// The cast expects the stored text to convert to bool. When the file has no entry, the
			// DefaultSettingValue "False" is used.
			get { return (bool)this["AllowsTransparency"]; }
		}

		[ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
		public string OnlineBackup
		{
			// An empty default means an unset value reads as an empty string, not null.
			get { return (string)this["OnlineBackup"]; }
		}

		[ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
		public string BuyAntiMalwareHyperlinkText
		{
			get { return (string)this["BuyAntiMalwareHyperlinkText"]; }
		}

		[ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
		public string BuyAntiMalware
		{
			get { return (string)this["BuyAntiMalware"]; }
		}

		[UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
		public bool Maximized
		{
			get { return (bool)this["Maximized"]; }
			set { this["Maximized"] = value; }
		}

		/// <summary>
		/// NaN as the default marks a position that was never stored, so a caller can test
		/// double.IsNaN before applying it to the window; the same holds for Top, Width and Height.
		/// </summary>
		[UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("NaN")]
		public double MainWindowLeft
		{
			get { return (double)this["MainWindowLeft"]; }
			set { this["MainWindowLeft"] = value; }
		}

		[UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("NaN")]
		public double MainWindowTop
		{
			get { return (double)this["MainWindowTop"]; }
			set { this["MainWindowTop"] = value; }
		}

		[UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("NaN")]
		public double MainWindowWidth
		{
			get { return (double)this["MainWindowWidth"]; }
			set { this["MainWindowWidth"] = value; }
		}

		[UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("NaN")]
		public double MainWindowHeight
		{
			get { return (double)this["MainWindowHeight"]; }
			set { this["MainWindowHeight"] = value; }
		}
	}

	/// <summary>
	/// The name handed to ProductSettingsProvider selects the section these values are read from
	/// and written to.
	/// </summary>
	class MainUISettingsProvider : ProductSettingsProvider
	{
		public MainUISettingsProvider()
			: base("MainUI")
		{ }
	}
}

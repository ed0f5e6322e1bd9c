/*
 * Wraps the Windows private-profile API to read, write, list and delete entries in an INI-style
 * file. Each instance method forwards to a static overload with the path fixed at construction, so
 * the static methods can also serve any other file. Reads grow their buffers until the API result
 * fits. The generic read converts the text with Convert.ChangeType and falls back to the caller's
 * default. Deleting is done by writing a null key or value.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;

using System.IO;
using System.Security.Permissions;



namespace BELVIVEL.Common
{
	public class IniFile
	{
		private readonly string m_strFile;

		public IniFile(string strFile)
		{
			// Validate arguments
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("Argument cannot be null or empty", strFile);

			// Storing the full path matters because the profile API looks up a bare file name in
			// the Windows directory rather than the working directory.
			m_strFile = Path.GetFullPath(strFile);	// Store full path
		}

		#region Instance methods (Use the stored file path)

		// Read value (string)
		public string Read(string strSection, string strKey, string strDefault = "")
		{
			return Read(m_strFile, strSection, strKey, strDefault);
		}

		// Read value (Generic)
		public T Read<T>(string strSection, string strKey, T tDefault = default(T))
		{
			return Read<T>(m_strFile, strSection, strKey, tDefault);
		}

		// Write value (string)
		public bool Write(string strSection, string strKey, string strValue)
		{
			return Write(m_strFile, strSection, strKey, strValue);
		}

		// Write value (object)
		public bool Write(string strSection, string strKey, object oValue)
		{
			return Write(m_strFile, strSection, strKey, oValue);
		}

		// Get keys
		public string[] GetKeys(string strSection)
		{
			return GetKeys(m_strFile, strSection);
		}

		// Get sections
		public string[] GetSections()
		{
			return GetSections(m_strFile);
		}

		// Delete section
		public bool DeleteSection(string strSection)
		{
			return DeleteSection(m_strFile, strSection);
		}

		// Delete single key
		public bool DeleteKey(string strSection, string strKey)
		{
			return DeleteKey(m_strFile, strSection, strKey);
		}

		#endregion

		#region Static methods (Use string as file path)

		// Read value (string)
		public static string Read(string strFile, string strSection, string strKey, string strDefault = "")
		{
			// Validate arguments
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("Argument cannot be null or empty", strFile);

			if (string.IsNullOrEmpty(strSection))
				throw new ArgumentException("Argument cannot be null or empty", strSection);

			if (string.IsNullOrEmpty(strKey))
				throw new ArgumentException("Argument cannot be null or empty", strKey);

			// The API returns Capacity - 1 when the value was cut short. Example: a 100-char value
			// first returns 63 with capacity 64, 62 < 63 so capacity doubles to 128; the next call
			// returns 100 and the loop ends.
			StringBuilder strRetVal = new StringBuilder(64);

			// Initial strRetVal buffer too small, double size
			while (strRetVal.Capacity - 2 < WinAPI.GetPrivateProfileString(strSection, strKey, strDefault, strRetVal, strRetVal.Capacity, strFile))
				strRetVal.EnsureCapacity(strRetVal.Capacity * 2);

			return strRetVal.ToString();
		}

		// Read value (Generic)
		public static T Read<T>(string strFile, string strSection, string strKey, T tDefault = default(T))
		{
			// Read value
			string strRetVal = Read(strFile, strSection, strKey, tDefault == null ? "" : tDefault.ToString());

			// The default is passed as text so a missing key converts back to it. If the stored
			// text does not convert (such as "yes" for bool), the error is logged and tDefault is
			// returned.
			try
			{
				// Convert to specified type
                return (T)Convert.ChangeType(strRetVal, typeof(T));
			}
			catch (Exception oException)
			{
				System.Diagnostics.Trace.TraceError(oException.Message);
				System.Diagnostics.Trace.TraceError("strKey = {0}, strSection = {1}, strFile = {2}",strKey,strSection,strFile);
				return tDefault;
			}
		}

		// Write value (string)
		public static bool Write(string strFile, string strSection, string strKey, string strValue)
		{
			// Validate arguments
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("Argument cannot be null or empty", strFile);

			if (string.IsNullOrEmpty(strSection))
				throw new ArgumentException("Argument cannot be null or empty", strSection);

			// A null strKey or strValue is passed through as is, which the delete methods below
			// rely on.
			return WinAPI.WritePrivateProfileString(strSection, strKey, strValue, strFile);
		}

		// Write value (object)
		public static bool Write(string strFile, string strSection, string strKey, object oValue)
		{
			return Write(strFile, strSection, strKey, oValue.ToString());
		}

		// Get keys
		public static string[] GetKeys(string strFile, string strSection)
		{
			// Validate arguments
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("Argument cannot be null or empty", strFile);

			if (string.IsNullOrEmpty(strSection))
				throw new ArgumentException("Argument cannot be null or empty", strSection);

			// With a null key, the API fills the buffer with null-separated names ended by an
			// extra null, and returns Length - 2 when the list was cut short, which the Length - 3
			// test catches.
			char[] chs = new char[0x100];	// Initial buffer of 256 chars
			int nLength;

			// Buffer too small, try extending the buffer
			while (chs.Length - 0x3 < (nLength = WinAPI.GetPrivateProfileString(strSection, null, null, chs, chs.Length, strFile)))
				chs = new char[chs.Length * 2];	// Double buffer size

			// Dropping the last separator before splitting gives the names. Example: "a\0bc\0\0"
			// returns 5, and the first 4 chars split into ["a","bc"]. An empty section gives one
			// empty string.
			return (new string(chs, 0, Math.Max(0, nLength - 1))).Split('\0');
		}

		// Get sections
		public static string[] GetSections(string strFile)
		{
			// Validate arguments
			if (string.IsNullOrEmpty(strFile))
				throw new ArgumentException("Argument cannot be null or empty", strFile);

			char[] chs = new char[0x100];	// Initial buffer of 256 chars
			int nLength;

			// Buffer too small, try extending the buffer
			while (chs.Length - 0x3 < (nLength = WinAPI.GetPrivateProfileString(null, null, null, chs, chs.Length, strFile)))
				chs = new char[chs.Length * 2]; // Double buffer size

			// Same parsing as GetKeys, with a null section asking the API for every section name.
			return (new string(chs, 0, Math.Max(0, nLength - 1))).Split('\0');
		}

		// Delete section
		public static bool DeleteSection(string strFile, string strSection)
		{
			// A null key makes WritePrivateProfileString remove the whole section.
			return Write(strFile, strSection, null, null);
		}

		// Delete single key
		public static bool DeleteKey(string strFile, string strSection, string strKey)
		{
			// A null value makes WritePrivateProfileString remove just this key.
			return Write(strFile, strSection, strKey, null);
		}

		#endregion

	}
}

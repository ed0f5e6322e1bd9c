/*
 * Wraps the Win32 private profile (INI) functions: instance methods bind a file path fixed at
 * construction and forward to static methods that do the work. Reads grow their buffers until the
 * API stops reporting truncation, typed reads convert through Convert.ChangeType and fall back to
 * the default, and deletes are writes with a null key or value.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using BELVIVEL.Common;

namespace UpdaterUI
{
   public class IniFile
    {
        private readonly string m_strFile;

        public IniFile(string strFile)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strFile);
            }

            // Stored as a full path because the profile functions look for a bare file name in the
            // Windows directory rather than the current one.
            this.m_strFile = Path.GetFullPath(strFile);
        }

        public string Read(string strSection, string strKey, string strDefault = "")
        {
            return Read(m_strFile, strSection, strKey, strDefault);
        }

        public T Read<T>(string strSection, string strKey, T tDefault = default(T))
        {
            return Read<T>(m_strFile, strSection, strKey, tDefault);
        }

        public bool Write(string strSection, string strKey, string strValue)
        {
            return Write(m_strFile, strSection, strKey, strValue);
        }

        public bool Write(string strSection, string strKey, object oValue)
        {
            return Write(m_strFile, strSection, strKey, oValue);
        }

        public string[] GetKeys(string strSection)
        {
            return GetKeys(m_strFile, strSection);
        }

        public string[] GetSections()
        {
            return GetSections(m_strFile);
        }

        public bool DeleteSection(string strSection)
        {
            return DeleteSection(m_strFile, strSection);
        }

        public bool DeleteKey(string strSection, string strKey)
        {
            return DeleteKey(m_strFile, strSection, strKey);
        }

        public static string Read(string strFile, string strSection, string strKey, string strDefault = "")
        {
            if (string.IsNullOrEmpty(strFile))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strFile);
            }

            if (string.IsNullOrEmpty(strSection))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strSection);
            }

            if (string.IsNullOrEmpty(strKey))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strKey);
            }

            // The API returns the characters copied without the terminating null, and nSize - 1
            // when the value is cut off, so any result of at least Capacity - 1 doubles the
            // buffer. Example: a 70-character value with capacity 64 returns 63; 62 < 63 so
            // capacity grows to 128, then 70 comes back and 126 < 70 ends the loop. A missing key
            // yields strDefault.
            var buffer = new StringBuilder(64);

            while (buffer.Capacity - 2 < WinAPI.GetPrivateProfileString(strSection, strKey, strDefault, buffer, buffer.Capacity, strFile))
            {
                buffer.EnsureCapacity(buffer.Capacity * 2);
            }

            return buffer.ToString();
        }

        public static T Read<T>(string strFile, string strSection, string strKey, T tDefault = default(T))
        {
            // The default goes to the API as text, so a missing key returns tDefault converted
            // back through ChangeType, which parses with the current culture; text it cannot
            // convert falls back to tDefault.
            string strValue = Read(strFile, strSection, strKey, tDefault == null ? "" : tDefault.ToString());

            try
            {
                return (T)Convert.ChangeType(strValue, typeof(T));
            }
            catch (Exception excep)
            {
                Trace.TraceError(excep.Message);
                Trace.TraceError("strKey = {0}, strSection = {1}, strFile = {2}", strKey, strSection, strFile);
                return tDefault;
            }
        }

        public static bool Write(string strFile, string strSection, string strKey, string strValue)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strFile);
            }

            if (string.IsNullOrEmpty(strSection))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strSection);
            }

            // A null strKey deletes the whole section and a null strValue deletes the key; strKey
            // is not checked, so DeleteSection can pass null.
            return WinAPI.WritePrivateProfileString(strSection, strKey, strValue, strFile);
        }

        public static bool Write(string strFile, string strSection, string strKey, object oValue)
        {
            return Write(strFile, strSection, strKey, oValue.ToString());
        }

        public static string[] GetKeys(string strFile, string strSection)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strFile);
            }

            if (string.IsNullOrEmpty(strSection))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strSection);
            }

            // Per API spec, this buffer needs to allow for up to 32K.
            // That's 32 * 1024 = 32768 chars. Careful not to allocate that on the stack.
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ms724346(v=vs.85).aspx
            var buffer = new char[256];
            // A null key name makes the API return all key names of the section as null-terminated
            // strings followed by one more null. Example: buffer "a\0b\0\0" returns 4, and the
            // first 3 characters "a\0b" split into "a" and "b".
            int readChars = WinAPI.GetPrivateProfileString(strSection, null, null, buffer, buffer.Length, strFile);

            // For lists the API signals truncation by returning nSize - 2, so any result of at
            // least Length - 2 doubles the buffer and repeats the call. A missing or empty section
            // returns 0, which still yields a one-element array holding an empty string.
            while ((buffer.Length - 3) < readChars)
            {
                buffer = new char[buffer.Length * 2];
                readChars = WinAPI.GetPrivateProfileString(strSection, null, null, buffer, buffer.Length, strFile);
            }

            // By doing it this way we DON'T include the last empty string.
            // It would not be appreciated.
            return (new string(buffer, 0, Math.Max(0, readChars - 1))).Split(new char[] { '\0' });
        }

        public static string[] GetSections(string strFile)
        {
            if (string.IsNullOrEmpty(strFile))
            {
                throw new System.ArgumentException("Argument cannot be null or empty", strFile);
            }

            // Per API spec, this buffer needs to be count of sections * 32K.
            // That's count * (32 * 1024) = count * 32768 chars. Careful not to allocate that on the stack.
            // http://msdn.microsoft.com/en-us/library/windows/desktop/ms724348(v=vs.85).aspx
            var buffer = new char[256];
            // A null section name lists all section names, with the same growth and trimming as
            // GetKeys.
            int readChars = WinAPI.GetPrivateProfileString(null, null, null, buffer, buffer.Length, strFile);

            while ((buffer.Length - 3) < readChars)
            {
                buffer = new char[buffer.Length * 2];
                readChars = WinAPI.GetPrivateProfileString(null, null, null, buffer, buffer.Length, strFile);
            }

            // By doing it this way we DON'T include the last empty string.
            // It would not be appreciated.
            return (new string(buffer, 0, Math.Max(0, readChars - 1))).Split(new char[] { '\0' });
        }

        /// <summary>
        /// A null key removes the section together with all its keys.
        /// </summary>
        public static bool DeleteSection(string strFile, string strSection)
        {
            return Write(strFile, strSection, null, (string)null);
        }

        /// <summary>
        /// A null value removes only this key.
        /// </summary>
        public static bool DeleteKey(string strFile, string strSection, string strKey)
        {
            return Write(strFile, strSection, strKey, (string)null);
        }
    }
}

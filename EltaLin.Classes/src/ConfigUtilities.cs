using System.Runtime.InteropServices;

namespace EltaLin.Classes
{
    /// <summary>
    /// Gives access to the Win32 call that writes one key of an INI-style file.
    /// </summary>
    class ConfigUtilities
    {
        /// <summary>
        /// Wrapper for kernel32
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        [DllImport("kernel32")]
        internal static extern long WritePrivateProfileString(string section,string key, string val,string path);
    }
}

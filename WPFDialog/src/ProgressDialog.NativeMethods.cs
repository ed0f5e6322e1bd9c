/*
 * P/Invoke declarations that the ProgressDialog partial class adds for native calls: loading and
 * freeing a DLL, finding an exported symbol, showing a window or checking whether it is minimized,
 * and reading a value from an INI file.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Text;

namespace WPFDialog
{
    public partial class ProgressDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// HMODULE is pointer-sized, so it is an IntPtr in all three.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        extern static IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);

        /// <summary>
        /// Returns the address of the named export, or zero on failure. The name is marshalled as
        /// an ANSI string.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetProcAddress")]
        extern static IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        extern static bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// nCmdShow takes command codes such as SW_MINIMIZE and SW_RESTORE, which are declared in
        /// the other part of this class.
        /// </summary>
        [DllImport("user32", EntryPoint = "ShowWindow")]
        extern static bool ShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32", EntryPoint = "IsIconic")]
        extern static bool IsIconic(IntPtr hWnd);

		/// <summary>
		/// Without a CharSet, strings are marshalled as ANSI. At most nSize characters are written
		/// into lpReturnedString. The return value is the number of characters copied.
		/// </summary>
		[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
		extern static int GetPrivateProfileString( string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName );
    }
}

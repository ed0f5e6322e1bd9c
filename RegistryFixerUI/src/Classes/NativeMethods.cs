/*
 * Declares Win32 imports for finding a window by class or title, testing a handle, launching a
 * file through the shell, and sending WM_COPYDATA with a COPYDATASTRUCT.
 */
using System;
using System.Runtime.InteropServices;

namespace RegistryFixerUI.Classes
{
    /// <summary>
    /// user32/shell32 calls used to open a key in the external registry viewer.
    /// </summary>
    internal static class NativeMethods
    {
        public const int WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            /// <summary>
            /// Byte count of the UTF-16 string that lpData points to, including the terminator, so
            /// "abc" needs 8.
            /// </summary>
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        /// <summary>
        /// Returns the window handle as an int, or 0 when no window matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(int hWnd);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(int hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);
    }
}

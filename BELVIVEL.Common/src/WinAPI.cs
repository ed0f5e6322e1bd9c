using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BELVIVEL.Common
{
	/// <summary>
	/// Win32 calls shared by the suite's parts.
	/// </summary>
	public static class WinAPI
	{
		// kernel32
		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

		/// <summary>
		/// The char[] overload can return a buffer of several null-separated strings, as returned
		/// when the section or key name is null. The StringBuilder overload stops at the first
		/// null.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, [In, Out] char[] lpReturnedString, int nSize, string lpFileName);

		/// <summary>
		/// A null lpKeyName deletes the whole section, and a null lpString deletes the key.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		/// <summary>
		/// Computes nNumber × nNumerator / nDenominator with a 64-bit intermediate and rounding, so
		/// MulDiv(10, 96, 72) gives 13. It returns -1 on overflow or a zero denominator.
		/// </summary>
		[DllImport("kernel32")]
		public static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);

		// mpr
		[DllImport("mpr", CharSet = CharSet.Unicode)]
		public static extern int WNetRestoreSingleConnectionW(IntPtr hwndParent, string lpDevice, bool fUseUI);

		// ole32
		[DllImport("ole32")]
		public static extern void CoFreeUnusedLibraries();

		// shell32
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct SHFILEINFO
		{
			/// <summary>
			/// Field order and string sizes must match the native layout. An hIcon filled in here
			/// must be released with DestroyIcon.
			/// </summary>
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		/// <summary>
		/// UseFileAttributes makes the shell use dwFileAttributes and the extension without opening
		/// the file, so the path need not exist.
		/// </summary>
		[Flags]
		public enum SHGFI : uint
		{
			Icon = 0x100,
			SmallIcon = 0x1,
			UseFileAttributes = 0x10,
		}

		/// <summary>
		/// Same values as SHGFI, for the uint overload.
		/// </summary>
		public enum FileInfoFlags : uint
		{
			SHGFI_ICON = 0x100,
			SHGFI_SMALLICON = 0x1,
		}

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, SHGFI uFlags);

		[DllImport("shell32", CharSet = CharSet.Auto)]
		public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		// user32
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport("user32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

		/// <summary>
		/// After a successful call the system owns hRgn, so the caller must not delete or reuse it.
		/// </summary>
		[DllImport("user32")]
		public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

		// gdi32
		[DllImport("gdi32")]
		public static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);
	}
}

/*
 * Declares the user32, kernel32 and gdi32 entry points and window constants that ToolHost uses to
 * create, message and destroy the native control. It also provides helpers that split packed
 * 32-bit message parameters into 16-bit words.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFToolHost
{
	static class WinAPI
	{
		public const int WS_CLIPCHILDREN = 0x02000000;
		public const int WS_CLIPSIBLINGS = 0x04000000;
		public const int WS_VISIBLE = 0x10000000;
		public const int WS_CHILD = 0x40000000;
		public const int WM_COMMAND = 0x0111;
		public const int WM_APP = 0x8000;

		/// <summary>
		/// AsAny marshals whatever object is passed as the creation parameter; ToolHost passes 0.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr CreateWindowEx(
			int dwExStyle,
			string lpszClassName,
			string lpszWindowName,
			int style,
			int x, int y,
			int width, int height,
			IntPtr hwndParent,
			IntPtr hMenu,
			IntPtr hInst,
			[MarshalAs(UnmanagedType.AsAny)] Object pvParam);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DestroyWindow(IntPtr hwnd);

		/// <summary>
		/// SetLastError lets a zero handle be explained through Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("kernel32", SetLastError = true)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool FreeLibrary(IntPtr hModule);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, int wParam = 0, int lParam = 0);

		/// <summary>
		/// This overload marshals the string as a UTF-16 pointer in wParam, which is how LoadTool
		/// hands over the tool command.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, [MarshalAs(UnmanagedType.LPWStr)] String wParam, int lParam = 0); 

		[DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr PostMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("gdi32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool DeleteObject(IntPtr hObject);
		#region Helpers

		public static Int32 LOWORD(Int32 n)
		{
			// For example, 0x00640005 gives 5.
			return n & 0xFFFF;
		}

		public static Int32 HIWORD(Int32 n)
		{
			// The shift goes through UInt32 and is then masked, so the result is always 0–65535;
			// for example, 0x00640005 gives 100 and -1 gives 65535.
			return unchecked((Int32)((UInt32)n >> 16)) & 0xFFFF;
		}
		#endregion
	}
}

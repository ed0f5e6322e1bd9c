using System.Runtime.InteropServices;

namespace BELVIVEL.Common.Interop
{
	/// <summary>
	/// Ends the Windows session: takes the shutdown privilege, then calls ExitWindowsEx.
	/// </summary>
	public static class System
	{
		private const uint TOKEN_ADJUST_PRIVILEGES = 0x20;
		private const uint TOKEN_QUERY = 0x8;
		private const uint SE_PRIVILEGE_ENABLED = 0x2;
		private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

		/// <summary>
		/// Pack = 1 puts Luid at offset 4 instead of 8, which gives a 16-byte record holding one
		/// privilege.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct TOKEN_PRIVILEGES
		{
			public int PrivilegeCount;
			public long Luid;
			public uint Attributes;
		}

		[DllImport("kernel32")]
		private static extern global::System.IntPtr GetCurrentProcess();

		[DllImport("advapi32", SetLastError = true)]
		private static extern bool OpenProcessToken(global::System.IntPtr hProcess, uint desiredAccess, out global::System.IntPtr hToken);

		[DllImport("advapi32", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

		[DllImport("advapi32", SetLastError = true)]
		private static extern bool AdjustTokenPrivileges(global::System.IntPtr hToken, bool disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, global::System.IntPtr previousState, global::System.IntPtr returnLength);

		[DllImport("kernel32")]
		private static extern bool CloseHandle(global::System.IntPtr handle);

		[DllImport("user32", SetLastError = true)]
		private static extern bool ExitWindowsEx(uint flags, uint reason);

		public static bool ExitWindows(ShutdownType type)
		{
			global::System.IntPtr hToken;

			// If the token cannot be opened, no shutdown is attempted.
			if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out hToken))
				return false;

			TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
			bool bOk = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, out tp.Luid)
				&& AdjustTokenPrivileges(hToken, false, ref tp, 0, global::System.IntPtr.Zero, global::System.IntPtr.Zero);
			// The token handle is closed whether or not the adjustment succeeded.
			CloseHandle(hToken);

			// ExitWindowsEx only starts the shutdown. A true result means the request was
			// accepted, and reason 0 gives no reason code.
			return bOk && ExitWindowsEx((uint)type, 0);
		}
	}
}

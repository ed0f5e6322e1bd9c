/*
 * Defines window-message ids shared between the main window and its companion processes, plus thin
 * user32 imports to register those ids and send messages.
 */
using System;
using System.Runtime.InteropServices;

namespace MainUI
{
	/// <summary>
	/// Messages the companion programs send to the main window, registered by name so every
	/// process gets the same ids.
	/// </summary>
	public static class MESSAGE
	{
		public static readonly uint WM_BRINGTOTOP = Win32.RegisterWindowMessage("AQ::WM_BRINGTOTOP");
		public static readonly uint WM_ISMAINAPPWINDOW = Win32.RegisterWindowMessage("AQ::WM_ISMAINAPPWINDOW");
		public static readonly uint WM_ACTIVATION = Win32.RegisterWindowMessage("AQ::WM_ACTIVATION");
		public static readonly uint WM_REFRESHDATA = Win32.RegisterWindowMessage("AQ::WM_REFRESHDATA");
		public static readonly uint WM_SUBSCRIPTION = Win32.RegisterWindowMessage("AQ::WM_SUBSCRIPTION");
		/// <summary>
		/// This is the standard fixed Windows id, so unlike the messages above it needs no
		/// registration.
		/// </summary>
		public const uint WM_ENABLE = 0x000A;
	}

	public static class HRESULT
	{
		/// <summary>
		/// The check uses the sign alone. Zero and every positive code count as success, and any
		/// code with the high (sign) bit set counts as failure.
		/// </summary>
		public static bool SUCCEEDED(int hr)
		{
			return hr >= 0;
		}
	}

	public static class Win32
	{
		/// <summary>
		/// The same name string gives the same id in every process of the session, which is why
		/// each message above is registered rather than numbered.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
		public static extern uint RegisterWindowMessage(String msg);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
	}
}

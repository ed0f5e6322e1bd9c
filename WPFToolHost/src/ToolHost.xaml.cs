/*
 * Hosts a native tool control window inside WPF and translates in both directions. BuildWindowCore
 * loads the control's library and creates the child window. WndProc turns the control's
 * notification messages into bindable state (button masks, two ProgressData objects, a Banner) and
 * into routed commands, while LoadTool, TriggerButton, Refresh and UnloadTool send messages the
 * other way. A tool command given before the window exists is parked in m_strToolCmd and sent from
 * the Loaded handler. The constructor and a successful UnloadTool share Reset to clear what the
 * control reported.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Windows;
using System.ComponentModel;
using System.Windows.Interop;

using BELVIVEL.Common;
using BELVIVEL.Controls;

namespace WPFToolHost
{
	public class ToolHost : HwndHost, INotifyPropertyChanged
	{
		#region Constructors
		public ToolHost()
		{
			// Field initializers have already created both ProgressData objects, so Reset can
			// safely use them here.
			Reset();

			// Deferred loading waits for Loaded because, before the host is shown, Handle is still
			// zero and LoadTool would only store the command.
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IntPtr.Zero == Handle)
                throw new Exception("The Tool Control window hasn't been created yet");
            // With no pending command there is nothing to send, and the host stays empty.
            if (String.IsNullOrEmpty(m_strToolCmd))
				return;
			String strToolCmd = m_strToolCmd;
			// The pending command is cleared before sending, so a later Loaded event does not load
			// the same tool a second time.
			m_strToolCmd = null;
			if (!LoadTool(strToolCmd))
				Trace.WriteLine("Failure to load tool - " + strToolCmd);
		}

		public ToolHost(string strToolCmd)
			: this()
		{
			// This only stores the command for OnLoaded. No window exists yet, so nothing can be
			// sent here.
			m_strToolCmd = strToolCmd;
		}
		#endregion
		#region Data Members

		/// <summary>
		/// Module handle from LoadLibrary in BuildWindowCore, released in DestroyWindowCore; zero
		/// means nothing to free.
		/// </summary>
		IntPtr m_hModule = IntPtr.Zero;
		/// <summary>
		/// Tool command waiting for a window handle; null or empty means nothing is pending.
		/// </summary>
		String m_strToolCmd;

        /// <summary>
        /// Clears the state the control reports: no tool loaded, no buttons visible, and both
        /// progress bars reset. The banner keeps its last title and text.
        /// </summary>
        private void Reset()
		{
			ToolLoaded = false;
			VisibleButtons = 0;
			// All sixteen low bits are set, so every button flag in that range counts as enabled
			// until the control sends WM_ENABLEWIZ.
			EnabledButtons = (BUTTONS)0xFFFF;
			ProgressData1.Reset();
			ProgressData2.Reset();
		}

		/// <summary>
		/// Child-window id given as hMenu when the control window is created.
		/// </summary>
		const int IDC_TOOLCONTROL = 1967;

		/// <summary>
		/// Command ids that TriggerButton sends in WM_COMMAND's wParam, one per mapped BUTTONS
		/// member.
		/// </summary>
		const int IDC_MXOK = 33768;
		const int IDC_MXCANCEL = 33769;
		const int IDC_MXAPPLY = 33770;
		const int IDC_MXBACK = 33771;
		const int IDC_MXNEXT = 33772;
		const int IDC_MXFINISH = 33773;
		const int IDC_MXSTOP = 33774;
		const int IDC_MXDONE = 33775;
		const int IDC_MXSETTINGS = 33776;
		const int IDC_MXHELP = 33777;
		const int IDC_MXPRINT = 33778;
		const int IDC_MXSAVE = 33779;
		const int IDC_MXUNDO = 33780;
		const int IDC_MXPAUSE = 33781;
		const int IDC_MXRESUME = 33782;

		/// <summary>
		/// Private message numbers the native control and this host must agree on. WndProc handles
		/// the ones the control sends, and LoadTool, UnloadTool and Refresh send the rest.
		/// </summary>
		const int WM_COMPONENTDONE = (WinAPI.WM_APP + 108);
		const int WM_SETCURRENTWND = (WinAPI.WM_APP + 109);
		const int WM_SETBANNERTITLE = (WinAPI.WM_APP + 120);
		const int WM_SETBANNERTEXT = (WinAPI.WM_APP + 121);
		const int WM_SETWIZ = 33079;
		const int WM_ENABLEWIZ = 33080;
		const int WM_SETRANGE = 33818;
		const int WM_SETPOS = 33819;
		const int WM_SETTEXT = 33820;
		const int WM_HELP = 33858;
		const int WM_GETBOLDFONT = 33836;
		const int WM_GETTITLEFONT = 33837;
		const int WM_ENABLEHOME = 33838;
		const int WM_GOTOTOOL = 34261;
		const int WM_GOTOTOOL2 = 34262;
		const int WM_SHOW_EXPIRED = 34263;
		const int WM_MODULEREFRESH = 33651;
		const int WM_LOADTOOL = 34735;
        const int WM_UNLOADTOOL = 34736;

        /// <summary>
        /// The private setter means only LoadTool, BuildWindowCore and Reset change this.
        /// ToolHostEx mirrors it through the change notification.
        /// </summary>
        public bool ToolLoaded
        {
            get
            {
                return m_bToolLoaded;
            }
            private set
            {
                if (m_bToolLoaded == value)
                    return;
                m_bToolLoaded = value;
                OnPropertyChanged("ToolLoaded");
            }
        }
        private bool m_bToolLoaded;

        public BUTTONS VisibleButtons
        {
            get { return m_eVisibleButtons; }
            private set
            {
                if (m_eVisibleButtons == value)
                    return;
                m_eVisibleButtons = value;
                OnPropertyChanged("VisibleButtons");
            }
        }
        private BUTTONS m_eVisibleButtons;

        public BUTTONS EnabledButtons
        {
            get { return m_eEnabledButtons; }
            private set
            {
                if (m_eEnabledButtons == value)
                    return;
                m_eEnabledButtons = value;
                OnPropertyChanged("EnabledButtons");
            }
        }
        private BUTTONS m_eEnabledButtons;

		/// <summary>
		/// These are get-only over readonly fields, so the same instances last for the host's
		/// lifetime and bindings to them survive Reset.
		/// </summary>
		public ProgressData ProgressData1 { get { return m_oProgressData1; } }
		public ProgressData ProgressData2 { get { return m_oProgressData2; } }
		public Banner Banner { get { return m_oBanner; } }

        readonly ProgressData m_oProgressData1 = new ProgressData();
        readonly ProgressData m_oProgressData2 = new ProgressData();
        readonly Banner m_oBanner = new Banner();
		#endregion
		#region Methods

		/// <summary>
		/// When no window exists yet, the command is only stored and true is returned, so true does
		/// not mean a tool is loaded. Otherwise a negative reply counts as failure: it raises the
		/// Done command and returns false. Zero or positive marks the tool as loaded.
		/// </summary>
		public bool LoadTool(string strToolCmd)
		{
            if (IntPtr.Zero == Handle)
            {
                m_strToolCmd = strToolCmd;
                return true;
            }
            // The string overload passes the command as a UTF-16 pointer in wParam for the
            // duration of this synchronous call.
            IntPtr oResult = WinAPI.SendMessage(Handle, WM_LOADTOOL, strToolCmd, 0);
            if (0 > oResult.ToInt32())
            {
                Commands.Done.Execute(null, this);
                return false;
            }
			ToolLoaded = true;

			return true;
		}

        /// <summary>
        /// Translates one BUTTONS value into its command id and sends it to the control as
        /// WM_COMMAND with lParam 0. Only the fifteen listed values map to ids, and any other value
        /// throws InvalidEnumArgumentException before anything is sent.
        /// </summary>
        public void TriggerButton(BELVIVEL.Controls.BUTTONS eButton)
        {
            int nBtnID = 0;
            switch (eButton)
            {
                case BELVIVEL.Controls.BUTTONS.OK:
                    nBtnID = IDC_MXOK;
                    break;
                case BELVIVEL.Controls.BUTTONS.CANCEL:
                    nBtnID = IDC_MXCANCEL;
                    break;
                case BELVIVEL.Controls.BUTTONS.APPLY:
                    nBtnID = IDC_MXAPPLY;
                    break;
                case BELVIVEL.Controls.BUTTONS.BACK:
                    nBtnID = IDC_MXBACK;
                    break;
                case BELVIVEL.Controls.BUTTONS.NEXT:
                    nBtnID = IDC_MXNEXT;
                    break;
                case BELVIVEL.Controls.BUTTONS.FINISH:
                    nBtnID = IDC_MXFINISH;
                    break;
                case BELVIVEL.Controls.BUTTONS.STOP:
                    nBtnID = IDC_MXSTOP;
                    break;
                case BELVIVEL.Controls.BUTTONS.DONE:
                    nBtnID = IDC_MXDONE;
                    break;
                case BELVIVEL.Controls.BUTTONS.SETTINGS:
                    nBtnID = IDC_MXSETTINGS;
                    break;
                case BELVIVEL.Controls.BUTTONS.HELP:
                    nBtnID = IDC_MXHELP;
                    break;
                case BELVIVEL.Controls.BUTTONS.PRINT:
                    nBtnID = IDC_MXPRINT;
                    break;
                case BELVIVEL.Controls.BUTTONS.SAVE:
                    nBtnID = IDC_MXSAVE;
                    break;
                case BELVIVEL.Controls.BUTTONS.UNDO:
                    nBtnID = IDC_MXUNDO;
                    break;
                case BELVIVEL.Controls.BUTTONS.PAUSE:
                    nBtnID = IDC_MXPAUSE;
                    break;
                case BELVIVEL.Controls.BUTTONS.RESUME:
                    nBtnID = IDC_MXRESUME;
                    break;
                default:
                    throw new InvalidEnumArgumentException("eButton", (int)eButton, typeof(BELVIVEL.Controls.BUTTONS));
            }
            WinAPI.SendMessage(Handle, WinAPI.WM_COMMAND, nBtnID, 0);
        }

        public void Refresh()
        {
            // SendMessage is synchronous, so this returns only after the control has handled the
            // refresh.
            WinAPI.SendMessage(Handle, WM_MODULEREFRESH, 0, 0);
        }

        /// <returns>True on success, False if the tool control refused to be unloaded</returns>
        public bool UnloadTool(bool bForce)
        {
            // With no window there is no tool to refuse, so this reports success and leaves the
            // state untouched.
            if (IntPtr.Zero == Handle)
                return true;
			IntPtr oResult = WinAPI.SendMessage(Handle, WM_UNLOADTOOL, bForce ? 1 : 0, 0);
			// Any non-zero reply is a refusal. Only a zero reply runs Reset, so a refused unload
			// keeps ToolLoaded and the button state as they were.
			if (IntPtr.Zero != oResult)
				return false;
            Reset();
			return true;
		}

		protected override HandleRef BuildWindowCore(HandleRef hwndParent)
		{
			// The library stays loaded until DestroyWindowCore. A zero handle from a failed load
			// is simply never freed.
			m_hModule = WinAPI.LoadLibrary("ToolControl.dll");
			// The window is sized from ActualWidth and ActualHeight; the int casts truncate
			// fractional pixels.
			IntPtr hwndToolCtrl =
			WinAPI.CreateWindowEx(
				0,										// dwExStyle
				"ToolControl",							// lpszClassName
				"",										// lpszWindowName
				WinAPI.WS_VISIBLE | WinAPI.WS_CHILD |	// style
				WinAPI.WS_CLIPSIBLINGS | WinAPI.WS_CLIPCHILDREN,
				0,										// x
				0,										// y
				(int)ActualWidth,						// width
				(int)ActualHeight,						// height
				hwndParent.Handle,						// hwndParent
				(IntPtr)IDC_TOOLCONTROL,						// hMenu
				IntPtr.Zero,							// hInst
				0										// pvParam
			);

			// At this point no tool is loaded in the new window. No tool command has been sent
			// yet.
			ToolLoaded = false;
			// HandleRef keeps this host reachable while the native handle is in use by interop
			// calls.
			return new HandleRef(this, hwndToolCtrl);
		}

		/// <summary>
		/// The tool control reports its state with the messages above: buttons in wParam, the
		/// progress bar (0 first, else second) in wParam with its range (low/high word), position
		/// or text in lParam, banner texts and go-to ids as UTF-16 pointers in lParam, the help topic
		/// id in lParam.
		/// </summary>
		protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Chosen for every message, but only the progress cases below use it: wParam 0 selects
			// the first bar and any other value the second.
			ProgressData oProgress = 0 == wParam.ToInt32() ? ProgressData1 : ProgressData2;
			// Messages start as handled; the default branch clears the flag so unlisted messages
			// keep base processing.
			handled = true;
			switch (msg)
			{
				case WM_SETWIZ:
					// The mask is cast as received, so bits with no named BUTTONS member are kept
					// too.
					VisibleButtons = (BUTTONS)wParam.ToInt32();
					break;
				case WM_ENABLEWIZ:
					EnabledButtons = (BUTTONS)wParam.ToInt32();
					break;
				case WM_SETRANGE:
					// For example, lParam 0x00640000 gives Minimum 0 and Maximum 100. Each bound
					// is limited to 0–65535 because the words are read unsigned.
					oProgress.Minimum = WinAPI.LOWORD(lParam.ToInt32());
					oProgress.Maximum = WinAPI.HIWORD(lParam.ToInt32());
					break;
				case WM_SETPOS:
					oProgress.Value = lParam.ToInt32();
					break;
				case WM_SETTEXT:
					// A zero lParam yields null text, which makes IsTextVisible false.
					oProgress.Text = Marshal.PtrToStringUni(lParam);
					break;
				case WM_SETBANNERTITLE:
					Banner.Title = Marshal.PtrToStringUni(lParam);
					break;
				case WM_SETBANNERTEXT:
					Banner.Text = Marshal.PtrToStringUni(lParam);
					break;
				case WM_COMPONENTDONE:
					// Routed commands are executed with this host as the target element, so the
					// handling binding is found from here outward.
					Commands.Done.Execute(null, this);
					break;
				case WM_HELP:
					// The help topic id is passed on as the command parameter.
					Commands.Help.Execute(lParam.ToInt32(), this);
					break;
				case WM_GOTOTOOL:
				case WM_GOTOTOOL2:
					Commands.GoTo.Execute(Marshal.PtrToStringUni(lParam), this);
					break;
				case WM_SHOW_EXPIRED:
					// CanExecute is asked first, so the command runs only when some binding
					// accepts it.
					if (Commands.ExpiredMessage.CanExecute(null, this))
						Commands.ExpiredMessage.Execute(null, this);
					break;
				default:
					handled = false;
					// For messages not listed, base's result is returned as the reply.
					return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
			}
			// Zero is the reply for every message handled above.
			return IntPtr.Zero;
		}

		protected override void DestroyWindowCore(HandleRef hwnd)
		{
			// The window is destroyed while the library loaded for it is still present; the
			// library is released only afterwards.
			WinAPI.DestroyWindow(hwnd.Handle);
			if (IntPtr.Zero != m_hModule)
				WinAPI.FreeLibrary(m_hModule);
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

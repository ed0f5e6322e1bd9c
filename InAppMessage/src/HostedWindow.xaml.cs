using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;

using WPFData;

namespace InAppMessage
{
    public partial class HostedWindow : Window
    {
        private bool sessionEnding = false;

        public HostedWindow()
        {
            InitializeComponent();

            // Subscribing here lets the flag be set before Windows closes this window at logoff or
            // shutdown.
            Application.Current.SessionEnding += new SessionEndingCancelEventHandler(Current_SessionEnding);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size arrangedSize = base.ArrangeOverride(arrangeBounds);

            int width = 0;
            int height = 0;
            var source = PresentationSource.FromVisual(this);
            var hwndHost = new System.Windows.Interop.WindowInteropHelper(this);

            // Before the window has a presentation source, the size comes from the native window
            // rectangle, which is already in device pixels.
            if (null != source)
            {
                // Scales DIPs to device pixels, e.g. 300 wide at 144 DPI (M11 = 1.5) gives 450.
                width = (int)(arrangeBounds.Width * source.CompositionTarget.TransformToDevice.M11);
                height = (int)(arrangeBounds.Height * source.CompositionTarget.TransformToDevice.M22);
            }
            else
            {
                BELVIVEL.Common.WinAPI.RECT windowRect = new BELVIVEL.Common.WinAPI.RECT();
                BELVIVEL.Common.WinAPI.GetWindowRect(hwndHost.Handle, out windowRect);
                width = windowRect.Right - windowRect.Left;
                height = windowRect.Bottom - windowRect.Top;
            }

            // Did ew just prevent WPF from rendering our last row and coulumn?
            ++width;
            ++height;

            // We want to apply the current arrange bounds as an HRGN to our HWND so that our
            // rounded rectangle framing is drawn properly behind the WebBrowser control.
            IntPtr rgn = BELVIVEL.Common.WinAPI.CreateRoundRectRgn(0, 0, width, height, 6, 6);
            // Once SetWindowRgn succeeds the system owns rgn, so it must not be deleted here; a
            // new region is built on every arrange.
            BELVIVEL.Common.WinAPI.SetWindowRgn(hwndHost.Handle, rgn, true);

            // Logs height before width in both pairs.
            string arrange = String.Format("Arrange HostedWindow Size={0},{1} Rgn={2},{3}", arrangeBounds.Height, arrangeBounds.Width, height, width);
            System.Diagnostics.Trace.WriteLine(arrange);

            return arrangedSize;
        }

        private void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            sessionEnding = true;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // During session end the system closes the windows itself, so the owner is left alone.
            if (!sessionEnding)
            {
                // Since we are owned by our message window, closing any of our
                // windows will result in both windows closing togther.
                Window inAppMessageWindow = Window.GetWindow(Owner);
                inAppMessageWindow.Close();
            }
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BELVIVEL.Controls
{
    /// <summary>
    /// A window of the given size holding a web browser. With hideOnClose, closing only hides it,
    /// so the same window can be shown again with Display.
    /// </summary>
    public class BrowserWindow : CustomWindow
    {
        private readonly WebBrowser m_oBrowser = new WebBrowser();
        private readonly bool m_bHideOnClose;

        public BrowserWindow(Size size, bool hideOnClose)
        {
            Width = size.Width;
            Height = size.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            m_bHideOnClose = hideOnClose;
            Content = m_oBrowser;
        }

        public void Navigate(Uri source)
        {
            m_oBrowser.Navigate(source);
        }

        public void Display()
        {
            Show();
            Activate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (m_bHideOnClose && !e.Cancel)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}

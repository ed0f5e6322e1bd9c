using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// A tab container that shows one of its pages, with its own view model as the page's
    /// DataContext; a switch asked for from a scan thread is made on the UI thread.
    /// </summary>
    public class TabPageHost : UserControl
    {
        protected void SwitchView(UserControl page)
        {
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                Content = page;
                page.DataContext = DataContext;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() => SwitchView(page)));
            }
        }
    }
}

/*
 * Hosts the internet-files tab as one lazily created instance with three reused views. It switches
 * views by an explicit view value rather than by view model state. SwitchToView re-invokes itself
 * on the UI thread when called from another thread, and switching to Start also resets the
 * progress status. GotoWebStartPage resets the view model first and then shows the start view.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// The internet-files tab: shows the start, scanning or clean view.
    /// </summary>
    public class WebFilesTabItem : UserControl
    {
        /// <summary>
        /// Values passed to SwitchToView, each mapping to one of the three views below.
        /// </summary>
        public enum WebFilesView { Start, Scan, Clean }

        private readonly WebFilesStart _start = new WebFilesStart();
        private readonly WebFilesScanning _scanning = new WebFilesScanning();
        private readonly WebFilesClean _clean = new WebFilesClean();

        private static WebFilesTabItem _container;

        public static WebFilesTabItem WebFilesContainer
        {
            get
            {
                // Created on the first read of WebFilesContainer; every later read returns the
                // same instance.
                if (_container == null)
                    _container = new WebFilesTabItem();
                return _container;
            }
        }

        private WebFilesTabItem()
        {
            DataContext = WebFilesViewModel.WebFilesVM;
            Content = _start;
        }

        public void SwitchToView(WebFilesView view)
        {
            // Invoke blocks the caller until the nested call has run on the UI thread; the return
            // keeps the switch from running a second time.
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => SwitchToView(view)));
                return;
            }
            switch (view)
            {
                case WebFilesView.Start:
                    // A new scan starts only from NotStarted (WebFilesScanning.OnLoaded).
                    WebFilesViewModel.WebFilesVM.ProgressStatus = WebFilesProgressStatus.NotStarted;
                    Content = _start;
                    break;
                case WebFilesView.Scan:
                    Content = _scanning;
                    break;
                case WebFilesView.Clean:
                    Content = _clean;
                    break;
            }
        }

        public void GotoWebStartPage()
        {
            // ResetWebWM runs on the calling thread, before SwitchToView moves to the UI thread if
            // it needs to.
            WebFilesViewModel.WebFilesVM.ResetWebWM(false);
            SwitchToView(WebFilesView.Start);
        }
    }
}

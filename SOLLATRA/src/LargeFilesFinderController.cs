/*
 * A lazily created singleton that hands out the current WPF Application, its main window and the
 * shared LargeFilesFinderViewModel. The Controller property uses double-checked locking on a
 * volatile field, so only one instance is built even when the first calls come from several
 * threads at once. The static CurrentApp and LargeFilesFinderVM properties both go through that
 * instance. On first request it caches Application.Current and LargeFilesVM, and it returns the
 * cached values afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLLATRA
{
    class LargeFilesFinderController
    {
        #region Singleton
        static object _syncObj = new object();
        static volatile LargeFilesFinderController _controller = null;
        
        public static LargeFilesFinderController Controller
        {
            get
            {
                if (_controller == null)
                {
                    lock (_syncObj)
                    {
                        if (_controller == null)
                        {
                            _controller = new LargeFilesFinderController();
                        }
                    }
                }
                return _controller;
            }
        }
        private LargeFilesFinderController()
        {

        }
        #endregion

        #region Helper

        private Application _currentApp;
        public static Application CurrentApp
        {
            get
            {
                return Controller.GetCurrentApp();
            }
        }

        public Application GetCurrentApp()
        {
            if (_currentApp == null)
            {
                // A null value is not kept as a cached result, so if Application.Current is null,
                // the next call looks it up again.
                _currentApp = Application.Current;
            }
            return _currentApp;
        }

        public Window MainWnd
        {
            get
            {
                // Read fresh on each access from the cached application, so a replaced MainWindow
                // is picked up.
                return CurrentApp.MainWindow;
            }
        }
        #endregion

        #region ViewModel
        ViewModel.LargeFilesFinderViewModel _largeFilesViewModel;
        public static ViewModel.LargeFilesFinderViewModel LargeFilesFinderVM
        {
            get
            {
                return Controller.GetViewModel();
            }
        }

        public ViewModel.LargeFilesFinderViewModel GetViewModel()
        {
            if (_largeFilesViewModel == null)
            {
                _largeFilesViewModel = ViewModel.LargeFilesFinderViewModel.LargeFilesVM;
            }
            return _largeFilesViewModel;
        }
        #endregion
    }
}

/*
 * Hosts the duplicate finder's start, scanning and result views and swaps between them by
 * replacing its Content according to the shared view model's DupModelState. A single instance is
 * reached through DPContainer, which callers such as DupFinderNormal use to call SwitchPage after
 * they change the state. GotoDupStartPage resets the state to Ready before switching. A switch may
 * be requested off the UI thread, so content changes are routed to the application Dispatcher's
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using SOLLATRA.ViewModel;
using System.Threading;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for DupFinderContainer.xaml
    /// </summary>
    public partial class DupFinderContainer : UserControl
    {
        /// <summary>
        /// ctrl Normal
        /// </summary>
        private readonly DupFinderNormal _dpNormal;
        /// <summary>
        /// ctrl scanning
        /// </summary>
        private readonly DupFinderScanning _dpScanning;
        /// <summary>
        /// ctrl result
        /// </summary>
        private readonly DupFinderResult _dpResult;
        /// <summary>
        /// Main View Model
        /// </summary>
        private readonly DuplicatesFinderViewModel _vm;

        /// <summary>
        /// instance
        /// </summary>
        private static DupFinderContainer _dpContainer;

        /// <summary>
        /// Construction
        /// </summary>
        public DupFinderContainer()
        {
            // This container and all three views share one view model instance taken from
            // DuplicatesVM.
            _vm = DuplicatesFinderViewModel.DuplicatesVM;
            _dpNormal = new DupFinderNormal();
            _dpScanning = new DupFinderScanning();
            _dpResult = new DupFinderResult();
            DataContext = _vm;
            // Starts on the start view; the three views are created once here and reused on every
            // switch.
            Content = _dpNormal;
            InitializeComponent();
            // The static instance is the most recently constructed container; each new
            // construction replaces it.
            _dpContainer = this;
        }

        /// <summary>
        /// Instance in Singleton
        /// </summary>
        public static DupFinderContainer DPContainer
        {

            get
            {
                // When no instance exists, the constructor stores the new one in _dpContainer, so
                // later calls return that same container.
                if (_dpContainer == null)
                    return new DupFinderContainer();
                return _dpContainer;
            }
        }

        /// <summary>
        /// Switch view by the same thread 
        /// </summary>
        /// <param name="ctrl"></param>
        private void SwitchViewBySameThread(UserControl ctrl)
        {
            // Content may only be changed on the Dispatcher thread, so other threads take the
            // marshalled branch.
            if (System.Threading.Thread.CurrentThread == System.Windows.Application.Current.Dispatcher.Thread)
            {
                Content = ctrl;
                ctrl.DataContext = _vm;
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has set the content; this
                // branch leaves the view's DataContext as it was.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    Content = ctrl;
                }));
            }
        }
        /// <summary>
        /// Switch page
        /// </summary>
        public void SwitchPage()
        {
            // A state other than the three listed leaves the current view in place.
            switch (_vm.DupModelState)
            {
                case DuplicatesFinderViewModel.DupTaskState.Ready:
                    SwitchViewBySameThread(_dpNormal);
                    break;
                case DuplicatesFinderViewModel.DupTaskState.Scanning:
                    SwitchViewBySameThread(_dpScanning);
                    break;
                case DuplicatesFinderViewModel.DupTaskState.Finish:
                    SwitchViewBySameThread(_dpResult);
                    break;
            }
        }
    
        /// <summary>
        /// Goto dup start view
        /// </summary>
        public void GotoDupStartPage()
        {
            _vm.DupModelState = DuplicatesFinderViewModel.DupTaskState.Ready;
            SwitchPage();
        }
    }
}

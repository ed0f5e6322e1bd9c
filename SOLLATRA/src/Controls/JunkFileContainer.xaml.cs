/*
 * Hosts the junk-file wizard pages and swaps between them according to the shared view model's
 * JunkModelState. Pages set the state and then call SwitchPage. The Ready case shows the start
 * page and rebuilds the other four pages, so each run starts with new controls. The most recently
 * constructed instance is kept in a static field and reached through JFContainer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.Controls;
using SOLLATRA.ViewModel;
using System.Threading;

namespace SOLLATRA.Controls
{
	/// <summary>
	/// Interaction logic for junkfilestartup.xaml
	/// </summary>
	public partial class JunkFileContainer : UserControl
	{
        /// <summary>
        /// These four pages stay null until RefreshOtherPages runs, so a Ready switch or
        /// GotoDefaultPage has to come before any other state is shown.
        /// </summary>
        private JunkFileScanning _scanning;
        private JunkFileScanResult _scanResult;
        private JunkFileCleaning _cleaning;
        private JunkFileCleanResult _cleanResult;

        private readonly JunkFileViewModel _vm;
        private readonly JunkFileNormal _normal = new JunkFileNormal();
        private static JunkFileContainer _jfContainer;
		public JunkFileContainer()
		{
            _vm = JunkFileViewModel.JunkFileVM;
            DataContext = _vm; 
            this.Content = _normal;
			this.InitializeComponent();
            // Each construction replaces the static instance that JFContainer returns.
            _jfContainer = this;
		}

        public void GotoDefaultPage()
        {
            this.SwitchViewBySameThread(_normal);
            this.RefreshOtherPages();
        }
        public static JunkFileContainer JFContainer
        {
            get
            {
                // When no container exists yet, the new instance stores itself through the
                // constructor, so later calls return that same one.
                if (_jfContainer == null)
                    return new JunkFileContainer();
                else
                    return _jfContainer;
            }
        }

        private void SwitchViewBySameThread(UserControl ctrl)
        {
            // On the UI thread, the page is set directly and given the view model as its
            // DataContext. From another thread, the swap is marshalled synchronously with
            // Dispatcher.Invoke, which sets only Content.
            if (Thread.CurrentThread == Application.Current.Dispatcher.Thread)
            {
                this.Content = ctrl;
                ctrl.DataContext = _vm; 
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.Content = ctrl;
                }));
            }
        }

        private void RefreshOtherPages()
        {
            // New instances drop anything the previous run left on these pages.
            _scanning = new JunkFileScanning();
            _scanResult = new JunkFileScanResult();
            _cleaning = new JunkFileCleaning();
            _cleanResult = new JunkFileCleanResult();
        }

	    public void SwitchPage()
	    {
	        switch (_vm.JunkModelState)
	        {
                case JunkFileViewModel.JunkTaskState.Ready:
                    SwitchViewBySameThread(_normal);

                    this.RefreshOtherPages();
                    break;
	            case JunkFileViewModel.JunkTaskState.Scanning:
                    SwitchViewBySameThread(_scanning);
                    break;
                case JunkFileViewModel.JunkTaskState.ScanFinish:
                    SwitchViewBySameThread(_scanResult);
                    break;
                case JunkFileViewModel.JunkTaskState.Cleaning:
                    SwitchViewBySameThread(_cleaning);
                    break;
                case JunkFileViewModel.JunkTaskState.CleanFinish:
                    SwitchViewBySameThread(_cleanResult);
                    break;
	        }
	    }

	    public void GotoJunkStartPage()
	    {
            // Setting Ready before SwitchPage makes the switch show the start page and rebuild the
            // others.
            _vm.JunkModelState = JunkFileViewModel.JunkTaskState.Ready;
            SwitchPage();            
        }  
	}
}

/*
 * Passes a click on the progress panel's stop button to whatever DelegateStop handler the host
 * window assigns.
 */
namespace ProblemsPageWPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using ProblemsPageWPFUI.Dialogs;

    /// <summary>
    /// Interaction logic for ScanProgressControl.xaml
    /// </summary>
    public partial class ScanProgressControl : UserControl
    {
        public delegate void DelegateStop();
#pragma warning disable CS0649 // Field 'ScanProgressControl.delegateStop' is never assigned to, and will always have its default value null
        /// <summary>
        /// ProgressWnd assigns its cancel handler here, so stopping marks the run cancelled and
        /// closes that window.
        /// </summary>
        public DelegateStop delegateStop;
#pragma warning restore CS0649 // Field 'ScanProgressControl.delegateStop' is never assigned to, and will always have its default value null

        public ScanProgressControl()
        {
            InitializeComponent();
        }

        private void OnStop(object sender, RoutedEventArgs e)
        {
            // Without an assigned handler a stop click is ignored rather than throwing.
            if (null != delegateStop)
            {
                delegateStop();
            }
        }
    }
}

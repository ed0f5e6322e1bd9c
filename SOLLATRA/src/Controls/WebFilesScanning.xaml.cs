/*
 * Scanning page of the web files cleaner: it uses the shared WebFilesVM as its DataContext, starts
 * the scan on load and switches to the clean view when the view model reports that the task has
 * finished.
 */
using System.Windows;
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// Interaction logic for WebFilesScanning.xaml
    /// </summary>
    public partial class WebFilesScanning : UserControl
    {
        private WebFilesViewModel _vm;

        public WebFilesScanning()
        {
            InitializeComponent();

            _vm = WebFilesViewModel.WebFilesVM;
            this.DataContext = _vm;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MainControl.SollatraMainControl.SetTabToggleButtonStatus("WebFilesCleaner", false);

            // Only a scan that has not started is launched, so loading the page again during a
            // scan neither starts a second scan nor subscribes twice.
            if (_vm.ProgressStatus == WebFilesProgressStatus.NotStarted)
            {
                // add events
                _vm.TaskEvent += OnTaskEvent;
                _vm.Scan();
            }
        }

        void OnTaskEvent(object sender, TaskEventArgs e)
        {
            if (e.TaskState == UserTaskState.Finish)
            {
                _vm.TaskEvent -= OnTaskEvent;
                WebFilesTabItem.WebFilesContainer.SwitchToView(WebFilesTabItem.WebFilesView.Clean);
            }
        }
    }
}

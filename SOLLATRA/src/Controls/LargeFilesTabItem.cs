/*
 * Hosts the large-files finder tab as one lazily created instance that holds its three pages.
 * SwitchPage reads LargeFilesVM.TaskState and hands the matching page to SwitchView, which also
 * gives that page this control's DataContext. The shown page changes only when SwitchPage is
 * called.
 */
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// The large-files tab: shows the start, progress or result page for LargeFilesVM.TaskState.
    /// The pages take LargeFilesVM as DataContext from here.
    /// </summary>
    public class LargeFilesTabItem : TabPageHost
    {
        /// <summary>
        /// Pages are created once and reused, so anything a page keeps survives switching away from
        /// it and back.
        /// </summary>
        private readonly LargeFilesStartScanPage _startPage = new LargeFilesStartScanPage();
        private readonly LargeFilesScanProgressPage _progressPage = new LargeFilesScanProgressPage();
        private readonly LargeFilesScanResultsPage _resultsPage = new LargeFilesScanResultsPage();

        private static LargeFilesTabItem _container;

        public static LargeFilesTabItem LargeFilesContainer
        {
            get
            {
                // Created on the first read of LargeFilesContainer; every later read returns the
                // same instance.
                if (_container == null)
                    _container = new LargeFilesTabItem();
                return _container;
            }
        }

        private LargeFilesTabItem()
        {
            DataContext = LargeFilesFinderViewModel.LargeFilesVM;
            // Set explicitly on the start page, as SwitchView does for every page it shows.
            _startPage.DataContext = LargeFilesFinderViewModel.LargeFilesVM;
            Content = _startPage;
        }

        public void SwitchPage()
        {
            // A TaskState not listed below leaves the current page in place.
            switch (LargeFilesFinderViewModel.LargeFilesVM.TaskState)
            {
                case LargeFilesFinderViewModel.LargeFilesTaskState.Ready:
                    SwitchView(_startPage);
                    break;
                case LargeFilesFinderViewModel.LargeFilesTaskState.Scanning:
                    SwitchView(_progressPage);
                    break;
                case LargeFilesFinderViewModel.LargeFilesTaskState.ScanFinish:
                    SwitchView(_resultsPage);
                    break;
            }
        }
    }
}

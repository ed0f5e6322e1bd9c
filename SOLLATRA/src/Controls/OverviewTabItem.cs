/*
 * Hosts the overview tab and, when SwitchPage is called, shows the start, progress or result page
 * matching MainVM.State. Unlike the other tabs, its constructor is public, and OverviewContainer
 * records the most recently constructed instance instead of creating one.
 */
using System.Windows.Controls;
using SOLLATRA.ViewModel;

namespace SOLLATRA.Controls
{
    /// <summary>
    /// The overview tab: shows the start, progress or result page for MainVM.State.
    /// </summary>
    public class OverviewTabItem : TabPageHost
    {
        private readonly OverviewStartScanPage _startPage = new OverviewStartScanPage();
        private readonly OverviewScanProgressPage _progressPage = new OverviewScanProgressPage();
        private readonly OverViewScanResultPage _resultPage = new OverViewScanResultPage();

        public static OverviewTabItem OverviewContainer { get; private set; }

        public OverviewTabItem()
        {
            DataContext = MainViewModel.MainVM;
            Content = _startPage;
            // Each construction replaces the static reference, so OverviewContainer is null until
            // an instance is made.
            OverviewContainer = this;
        }

        public void SwitchPage()
        {
            // A State other than the three listed leaves the page unchanged.
            switch (MainViewModel.MainVM.State)
            {
                case MainViewModel.OverviewState.Waiting:
                    SwitchView(_startPage);
                    break;
                case MainViewModel.OverviewState.Scanning:
                    SwitchView(_progressPage);
                    break;
                case MainViewModel.OverviewState.ScanDone:
                    SwitchView(_resultPage);
                    break;
            }
        }
    }
}

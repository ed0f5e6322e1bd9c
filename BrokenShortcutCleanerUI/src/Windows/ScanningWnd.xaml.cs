/*
 * Shows scan progress for the shared ViewAdapter and moves on to the result page when scanning
 * ends. Assigning ViewModel is what starts a scan: it binds the adapter, subscribes to its finish
 * event and sets StartScan. Both ways out unsubscribe first. Stop sets StopScan, returns to
 * PrevPage and asks the adapter to discard results. The finish event instead builds a new
 * ResultWnd with the same adapter and navigates to it. A style selector bands the scan list by row
 * level.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using BrokenShortcutCleanerUI.Properties;
using BrokenShortcutCleanerUI.Classes;

namespace BrokenShortcutCleanerUI.Windows
{
    /// <summary>
    /// Level 0 rows are dark grey and reset the counter; the level 1 rows under them alternate,
    /// light grey first and then white.
    /// </summary>
    public class ScanningWndListViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Static and separate from the result page's counter; it counts level 1 rows since the
        /// last level 0 row, e.g. levels 0, 1, 1, 1 give 214, 238, 255, 238.
        /// </summary>
        private static int _nIndex;

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = new Style();
            style.TargetType = typeof(System.Windows.Controls.ListViewItem);
            Setter backgroundSetter = new Setter();
            backgroundSetter.Property = System.Windows.Controls.ListViewItem.BackgroundProperty;

            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);
            ViewItem viewItem = item as ViewItem;

            switch (viewItem.Level)
            {
                case 0:
                    backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(214, 214, 214));
                    _nIndex = 0;
                    break;

                case 1:
                    if (_nIndex % 2 == 0)
                    {
                        backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                    }
                    else
                    {
                        backgroundSetter.Value = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    }
                    _nIndex++;
                    break;
                default:
                    backgroundSetter.Value = Brushes.White;
                    break;
            }

            style.Setters.Add(backgroundSetter);

            Setter horizontalContentAlignmentSetter = new Setter();
            horizontalContentAlignmentSetter.Property = System.Windows.Controls.ListViewItem.HorizontalContentAlignmentProperty;
            horizontalContentAlignmentSetter.Value = HorizontalAlignment.Stretch;

            style.Setters.Add(horizontalContentAlignmentSetter);

            return style;
        }
    }

    public partial class ScanningWnd : Page
    {
        private Page _previousPage;
        private ViewAdapter _viewModel;

        public ScanningWnd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by MainWnd before each scan; Stop navigates back to this page.
        /// </summary>
        public Page PrevPage
        {
            get { return _previousPage; }
            set { _previousPage = value; }
        }

        public ViewAdapter ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                this.DataContext = _viewModel;
                _viewModel.PercentForDrives = Properties.Resources.IDS_NAN;
                // Subscribed before StartScan is set, so the finish notification has a listener
                // from the moment the scan starts.
                _viewModel.FinishAllScanEvent += new ViewAdapter.FinishAllScanNotification(FinishAllScanEventHandle);
                _viewModel.StartScan = true;
            }
        }

        private void OnButtonStop(object sender, RoutedEventArgs e)
        {
            _viewModel.StopScan = true;
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal; this keeps the reused page from holding a second handler after the
            // next assignment.
            _viewModel.FinishAllScanEvent -= new ViewAdapter.FinishAllScanNotification(FinishAllScanEventHandle);
            this.NavigationService.Navigate(_previousPage);
            // Results are discarded only after navigation back to the previous page has been
            // requested.
            _viewModel.RemoveScanningResult = true;
        }

        private void FinishAllScanEventHandle(object sender, EventArgs e)
        {
            // Unsubscribed first, so a reused page holds one handler per scan and this navigation
            // happens once.
            _viewModel.FinishAllScanEvent -= new ViewAdapter.FinishAllScanNotification(FinishAllScanEventHandle);
            // A fresh result page is built every time, and its ViewModel setter sets up its layout
            // from the adapter's counts.
            ResultWnd frmResultWnd = new ResultWnd();
            frmResultWnd.ViewModel = _viewModel;
            this.NavigationService.Navigate(frmResultWnd);
        }

        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            var button = e as WizardButtonEventArgs;

            switch (button.Button)
            {
                case BUTTONS.wbHelp:
                    const int HelpContent = 529;
                    IInputElement commandTarget = this;
                    Commands.Help.Execute(HelpContent, commandTarget);
                    break;
            }
        }

        private void OnClipBorderSizeChanged(object sender, EventArgs e)
        {
            rectangleView.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
            ScanningView.Height = ClipBorder.ActualHeight - 30;
            // The primary title is 282 units narrower than the progress panel, and the subtitle
            // takes the same width.
            textProgressPrimaryTitle.Width = ProgressBarPanel.ActualWidth - 282;
            textProgressSubTitle.Width = textProgressPrimaryTitle.Width;
        }
    }
}

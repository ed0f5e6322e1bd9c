/*
 * Runs the start page of the scan wizard. It owns the one ViewAdapter that the scanning and result
 * pages later share, and a toggle list that switches that adapter between normal and advanced
 * scanning. Pressing scan hands the adapter to a ScanningWnd, which is created once and then
 * reused, and navigates there. When navigation comes back to this page, the toggle is re-selected
 * from the adapter's view type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using BELVIVEL.Common;
using BELVIVEL.Controls;
using BrokenShortcutCleanerUI.Properties;
using BrokenShortcutCleanerUI.Classes;

namespace BrokenShortcutCleanerUI.Windows
{
    public partial class MainWnd : Page
    {
        /// <summary>
        /// Created in the constructor and handed down the wizard, so scan state and view type live
        /// in this object rather than in the pages.
        /// </summary>
        private ViewAdapter _viewModel;
        /// <summary>
        /// Built on the first scan and reused afterwards; the Navigated handler is attached only
        /// when it is first created, so it is never added twice.
        /// </summary>
        private ScanningWnd _nextPage;

        public MainWnd()
        {
            InitializeComponent();
            _viewModel = new ViewAdapter();
            this.DataContext = _viewModel;

            // Index 0 is set just above, so the switch below always takes the normal case.
            toggleButtonList.SelectedIndex = 0;
            switch (toggleButtonList.SelectedIndex)
            {
                case 0:
                    _viewModel.ViewType = EnumViewType.eNormal;
                    break;

                case 1:
                    _viewModel.ViewType = EnumViewType.eAdvanced;
                    break;

                default:
                    _viewModel.ViewType = EnumViewType.eAdvanced;
                    break;
            }
        }

        private void OnViewModeChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty RemovedItems means nothing was selected before, so the change is ignored;
            // the constructor has already set the view type.
            if (e.RemovedItems.Count == 0) { return; }

            ToggleButtonList toogleBtnList = sender as ToggleButtonList;

            switch (toogleBtnList.SelectedIndex)
            {
                case 0:
                    _viewModel.ViewType = EnumViewType.eNormal;
                    textToolmodeDescription.Text = Properties.Resources.IDS_NORMALSCANNINGINFO;
                    break;

                case 1:
                    _viewModel.ViewType = EnumViewType.eAdvanced;
                    textToolmodeDescription.Text = Properties.Resources.IDS_ADVANCEDSCANNINGINFO;
                    break;

                default:
                    _viewModel.ViewType = EnumViewType.eAdvanced;
                    textToolmodeDescription.Text = Properties.Resources.IDS_ADVANCEDSCANNINGINFO;
                    break;
            }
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

                case BUTTONS.wbCancel:
                    Commands.Done.Execute(null, this);
                    break;
            }
        }

        private void OnButtonScan(object sender, RoutedEventArgs e)
        {
            _viewModel.HideItems();
            if (null == _nextPage)
            {
                _nextPage = new ScanningWnd();
                this.NavigationService.Navigated += new NavigatedEventHandler(OnNavigated);
            }
            _nextPage.PrevPage = this;
            // Assigning ViewModel on ScanningWnd subscribes to its finish event and starts the
            // scan, so it must come before navigating and runs again on every scan.
            _nextPage.ViewModel = _viewModel;
            this.NavigationService.Navigate(_nextPage);
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            // Navigated fires for every navigation of this service; only a return to a MainWnd
            // restores the toggle, e.g. an advanced view type selects index 1.
            if (e.Content is MainWnd)
            {
                switch (_viewModel.ViewType)
                {
                    case EnumViewType.eNormal: toggleButtonList.SelectedIndex = 0; break;
                    case EnumViewType.eAdvanced: toggleButtonList.SelectedIndex = 1; break;
                }
            }
        }

        private void OnClipBorderSizeChanged(object sender, EventArgs e)
        {
            rectangleView.Rect = new Rect(0, 0, ClipBorder.ActualWidth, ClipBorder.ActualHeight);
            // The clip rectangle tracks the border's full size, while the view is kept 30 units
            // shorter.
            MainView.Height = ClipBorder.ActualHeight - 30;
        }
    }
}

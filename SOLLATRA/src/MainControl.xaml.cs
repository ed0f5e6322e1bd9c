/*
 * Hosts a tabbed page in which five toggle buttons each show one tool control in the tabContent
 * panel: overview, large files, duplicates, junk files and web files. It also routes wizard-bar
 * clicks to handlers chosen by the selected tab. The Checked and Unchecked handlers keep one
 * toggle checked and remember it in _selectedTabItem. SwitchTabItem then swaps the panel's child
 * and resets that tool to its start page. Navigation methods change shared view-model state
 * (MainViewModel.MainVM and the large-files and duplicates view models) and check a tab button, so
 * the order of those two steps decides which page ends up visible. The latest instance is
 * reachable statically, and history is saved through MainViewModel.
 */
namespace SOLLATRA
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using BELVIVEL.Common;
    using BELVIVEL.Controls;
    using SOLLATRA.Controls;
    using SOLLATRA.Properties;
    using SOLLATRA.Settings;
    using SOLLATRA.Utilities;
    using SOLLATRA.ViewModel;

    /// <summary>
    ///     Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : Page
    {
        /// <summary>
        /// Built in the constructor after InitializeComponent; it is the control shown at start-up
        /// and whenever the overview tab is selected.
        /// </summary>
        private readonly OverviewTabItem _itemOverview;
        /// <summary>
        /// This is user interface of JunkFile
        /// </summary>
        private readonly JunkFileContainer _itemJunk = new JunkFileContainer();

        /// <summary>
        /// Created with the page, exposed by DupFinderContainer, and reset to its start page each
        /// time the duplicates tab is selected.
        /// </summary>
        private readonly DupFinderContainer _itemDupFinder = new DupFinderContainer();

        /// <summary>
        /// Taken from the shared LargeFilesContainer instance, so the static calls on
        /// LargeFilesTabItem.LargeFilesContainer in this class act on the same control the tab
        /// displays.
        /// </summary>
        private readonly LargeFilesTabItem _itemLargeFiles = LargeFilesTabItem.LargeFilesContainer;

        /// <summary>
        /// Also taken from a shared static instance rather than built here.
        /// </summary>
        private readonly WebFilesTabItem _itemWebFiles = WebFilesTabItem.WebFilesContainer;
        /// <summary>
        /// Pairs each tab toggle with the control it shows; it is filled in the constructor and
        /// read only by GoBackToDefaultPage, while SwitchTabItem picks controls by the button's Tag
        /// instead.
        /// </summary>
        private Dictionary<ToggleButton, UserControl> _mapTabContent = new Dictionary<ToggleButton, UserControl>();
        /// <summary>
        /// 上一个被选中的状态的Button。
        /// </summary>
        private ToggleButton _selectedTabItem;
        /// <summary>
        /// 保存当前的MainControl,以后 Back的时候可以直接返回. 
        /// </summary>
        private static MainControl _sollatraMainControl;
        /// <summary>
        /// Exposes the same junk-files control that the temp-files tab displays.
        /// </summary>
        public JunkFileContainer JunkContainer
        {
            get
            {
                return this._itemJunk;
            }
        }

        public DupFinderContainer DupFinderContainer
        {
            get
            {
                return this._itemDupFinder;
            }
        }
        /// <summary>
        /// Initializes a new instance of the MainControl class.
        /// </summary>
        public MainControl()
        {
            this.InitializeComponent();
            this._itemOverview = new OverviewTabItem();
            // Overview is shown at start-up; its tab is checked at the end of the constructor, so
            // _selectedTabItem is set before the wizard bar's first click.
            this.tabContent.Children.Clear();
            this.tabContent.Children.Add(this._itemOverview);
            // Creates a history item for this session; Save later calls SaveHistory on the same
            // view model.
            MainViewModel.MainVM.CreateHistoryItem();
            // Only the most recently built instance is kept, and static callers reach the page
            // through SollatraMainControl.
            _sollatraMainControl = this;
            // Every tab toggle must be listed here, or GoBackToDefaultPage cannot restore that
            // tab's content.
            _mapTabContent.Add(this.buttonOverview, _itemOverview);
            _mapTabContent.Add(this.buttonLargeFiles, _itemLargeFiles);
            _mapTabContent.Add(this.buttonDuplicates, _itemDupFinder);
            _mapTabContent.Add(this.buttonTempFiles, _itemJunk);
            _mapTabContent.Add(this.buttonWebFiles, _itemWebFiles);
            // KeepAlive keeps this instance in the navigation journal, so returning from the
            // settings page reuses it with its tab and scan state instead of building a new page,
            // which would also replace _sollatraMainControl.
            this.KeepAlive= true;
            this.buttonOverview.IsChecked = true;
        }

        /// <summary>
        /// Saves history when the garbage collector finalizes the page, so history is also written
        /// if the page is collected without Done being pressed.
        /// </summary>
        ~MainControl()
        {
            this.Save();
        }

        /// <summary>
        /// Returns the most recently constructed page, or null before any has been built.
        /// </summary>
        public static MainControl SollatraMainControl
        {
            get
            {
                return _sollatraMainControl;
            }
        }
        #region Methods

        /// <summary>
        /// Shows the overview control directly without touching the tab buttons or any view-model
        /// state, unlike GotoOverviewStart and GotoOverviewResult.
        /// </summary>
        public void GotoOverviewNormal()
        {
            this.tabContent.Children.Clear();
            this.tabContent.Children.Add(this._itemOverview);
        }

        /// <summary>
        /// Done on the overview acts in two steps: from the Waiting state it saves and leaves the
        /// tool, and from any other state it only returns the overview to Waiting. Example: with
        /// State at ScanDone, the large-files task is reset to Ready, the overview is set to
        /// Waiting and the overview container switches page; a second Done then saves and leaves.
        /// </summary>
        public void PressDoneBtnInOverview()
        {
            if (MainViewModel.MainVM.State == MainViewModel.OverviewState.Waiting)
            {
                this.Save();
                // Standalone, closing the main window ends the tool; hosted, the Done command
                // hands control back to the host.
                if (SOLLATRAUtilities.IsStandaloneVertion)
                {
                    Application.Current.MainWindow.Close();
                }
                else
                {
                    // The host keeps this tool for its next run, which needs a record of its own.
                    MainViewModel.MainVM.CreateHistoryItem();
                    Commands.Done.Execute(null, this);
                }
            }
            else
            {
                // Resets the large-files task together with the overview, so no finished
                // large-files state is left behind when the overview returns to Waiting.
                LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Ready;
                MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);

                // Switches the page through the static OverviewContainer rather than the
                // _itemOverview field.
                Controls.OverviewTabItem.OverviewContainer.SwitchPage();
            }
        }

        /// <summary>
        /// The large-files task is reset before the overview button is checked; the check itself
        /// switches the panel to the overview through OnTabItemChecked.
        /// </summary>
        public void PressDoneBtnInLargeFilesFinder()
        {
            LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Ready;
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);

            this.buttonOverview.IsChecked = true;
        }

        public void PressDoneBtnInDupFinder()
        {
            // Restores the bar the overview shows (Help, Options, Done) before returning to the
            // overview in the Waiting state.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);
            this.buttonOverview.IsChecked = true;
        }

        public void PressDoneBtnInJunkFilesFinder()
        {
            // Same steps as Done in the duplicates tool: restore the overview's bar, set Waiting,
            // then check the overview tab.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);
            this.buttonOverview.IsChecked = true;
        }

        public void PressBackBtnInWebFiles()
        {
            // Returns the web-files tool to its start view with Help and Done on the bar; Next
            // does exactly the same.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.DONE);
            _itemWebFiles.SwitchToView(WebFilesTabItem.WebFilesView.Start);
        }

        public void PressCancelBtnInWebFiles()
        {
            // Cancel has no effect of its own: it leaves the web-files tool exactly as Done does,
            // back on the overview.
            PressDoneBtnInWebFiles();
        }

        public void PressBackBtnInLargeFilesFinder()
        {
            // In individual mode Back restarts the large-files tool on its own start page, with
            // the same steps as GotoLargeFilesFinderMainUI. Otherwise the scan was started from
            // the overview, and Back picks the overview's result or start page from which sections
            // are visible and which tools are rescanning.
            if (LargeFilesFinderViewModel.LargeFilesVM.TaskScanMode == ScanMode.Individule)
            {
                LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Ready;
                LargeFilesFinderViewModel.LargeFilesVM.ClearResult4TopSize();
                LargeFilesFinderViewModel.LargeFilesVM.InitScanProgressList();

                LargeFilesTabItem.LargeFilesContainer.SwitchPage();
            }
            else
            {
                //Rescan page can back only if there is a scan page before , or there is just the Duplicates in overview page
                if (!LargeFilesFinderViewModel.LargeFilesVM.IsRescan)
                {
                    //there is only 1 scan page before
                    GotoOverviewResult();
                }
                else if
                //If there is junk file or webfile . return to OverviewResult
                (MainViewModel.MainVM.SectionVisibilityJunkFiles == Visibility.Visible ||
                    MainViewModel.MainVM.SectionVisibilityWebFiles == Visibility.Visible)
                {
                    GotoOverviewResult();
                }
                else if
                //If there is dup file, but the rescan page is not dup , go back to OverviewResult
                (MainViewModel.MainVM.SectionVisibilityDuplicateFiles == Visibility.Visible &&
                    !DuplicatesFinderViewModel.DuplicatesVM.IsRescan)
                {
                    GotoOverviewResult();
                }
                else
                {
                    // Reached when this is a rescan, the junk and web sections are hidden, and the
                    // duplicates section is either hidden or also rescanning; for example, only
                    // the large-files section visible with IsRescan true leads to the overview
                    // start page.
                    GotoOverviewStart();
                }
            }
        }

        public void PressBackBtnInOverview()
        {
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
            // Sets State directly instead of through SetOverviewState, then switches the static
            // overview container's page.
            MainViewModel.MainVM.State = MainViewModel.OverviewState.Waiting;
            Controls.OverviewTabItem.OverviewContainer.SwitchPage();
        }

        public void PressBackBtnInDupFilesFinder()
        {
            // Mirrors PressBackBtnInLargeFilesFinder with the two tools' roles swapped; individual
            // mode returns to the duplicates start page with Options back on the bar.
            if (DuplicatesFinderViewModel.DuplicatesVM.TaskScanMode == ScanMode.Individule)
            {
                this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
                this._itemDupFinder.GotoDupStartPage();
            }
            else
            {
                //Rescan page can back only if there is a scan page before , or there is just the Duplicates in overview page
                if (!DuplicatesFinderViewModel.DuplicatesVM.IsRescan)
                {
                    GotoOverviewResult();
                }
                else if
                //If there is junk file or webfile . return to OverviewResult
                (MainViewModel.MainVM.SectionVisibilityJunkFiles == Visibility.Visible ||
                    MainViewModel.MainVM.SectionVisibilityWebFiles == Visibility.Visible)
                {
                    GotoOverviewResult();
                }
                else if
                //If there is large file, but the rescan page is not large , go back to OverviewResult
                (MainViewModel.MainVM.SectionVisibilityLargeFiles == Visibility.Visible &&
                    !LargeFilesFinderViewModel.LargeFilesVM.IsRescan)
                {
                    GotoOverviewResult();
                }
                else
                {
                    // For example, a duplicates rescan with only the duplicates section visible,
                    // or with large files visible but also rescanning, ends on the overview start
                    // page.
                    GotoOverviewStart();
                }
            }
        }

        public void PressBackBtnInJunkFilesFinder()
        {
            // Back always returns the junk-files tool to its start page, whatever page it is on,
            // and drops Options from the bar.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.DONE);
            this._itemJunk.GotoJunkStartPage();
        }

        /// <summary>
        /// Back To Start Panel Of WebFilesCleaner
        /// </summary>
        public void PressNextBtnInWebFiles()
        {
            // Identical to PressBackBtnInWebFiles.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.DONE);
            _itemWebFiles.SwitchToView(WebFilesTabItem.WebFilesView.Start);
        }

        /// <summary>
        /// Back To Overview Page
        /// </summary>
        public void PressDoneBtnInWebFiles()
        {
            // Puts Options back on the bar, which the web-files views leave off, before the
            // overview tab is checked.
            this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);
            this.buttonOverview.IsChecked = true;
        }

        public void GotoLargeFilesFinderMainUI(){
            // Clears the large-files results and progress list and asks the shared container to
            // show the page for Ready; unlike the Goto result methods, it does not check the tab
            // button.
            LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Ready;
            LargeFilesFinderViewModel.LargeFilesVM.ClearResult4TopSize();
            LargeFilesFinderViewModel.LargeFilesVM.InitScanProgressList();

            LargeFilesTabItem.LargeFilesContainer.SwitchPage();
        }

        public void GotoLargeFilesResult()
        {
            // Checking the tab first (when it was not already selected) runs SwitchTabItem, which
            // sets Ready and shows the start page; setting ScanFinish afterwards and switching
            // again is what leaves the results on screen. In the reverse order the tool would end
            // on its start page.
            this.buttonLargeFiles.IsChecked = true;
            LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.ScanFinish;
            this._itemLargeFiles.SwitchPage();
        }

        public void GotoOverviewResult()
        {
            // Checking first lets the tab switch put the overview control into the panel; the
            // state is then set and the page switched to match it.
            this.buttonOverview.IsChecked = true;
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.ScanDone);
            this._itemOverview.SwitchPage();
        }

        public void GotoOverviewStart()
        {
            // Same sequence as GotoOverviewResult, but it ends in the Waiting state.
            this.buttonOverview.IsChecked = true;
            MainViewModel.MainVM.SetOverviewState(MainViewModel.OverviewState.Waiting);
            this._itemOverview.SwitchPage();
        }

        public void GotoDuplicatesResult()
        {
            // As in GotoLargeFilesResult, the check resets the duplicates control to its start
            // page, and the Finish state set after it brings the results back.
            this.buttonDuplicates.IsChecked = true;
            DuplicatesFinderViewModel.DuplicatesVM.DupModelState = DuplicatesFinderViewModel.DupTaskState.Finish;
            this._itemDupFinder.SwitchPage();
        }

        public void Save()
        {
            // Called from Done on the overview, from the finalizer and from MainUI.Save.
            MainViewModel.MainVM.SaveHistory();
        }

        public void SetWizardBar(BUTTONS buttons)
        {
            // BUTTONS is a flag set; callers combine flags with | and pass the full set they want
            // each time.
            this.wizardBar.Show = buttons;
        }
      #endregion Methods

        private void AdjustControlsByVersion()
        {
            // In the standalone build the wizard bar is collapsed with zero height, so it takes no
            // room in the layout.
            if (SOLLATRAUtilities.IsStandaloneVertion)
            {
                this.wizardBar.Height = 0;
                this.wizardBar.Visibility = Visibility.Collapsed;
            }
        }

        private void ShowSettingsPage()
        {
            // NavigationService is null when the page is not hosted in a navigator, and then
            // Options does nothing.
            if (this.NavigationService != null)
            {
                this.NavigationService.Navigate(new SettingsPage());
            }
        }
        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            // The action for most buttons depends on the Tag of the selected tab. A button with no
            // case for that tab falls through the inner switch and does nothing.
            var args = e as WizardButtonEventArgs;

            // Each button is routed by the Tag of the last checked tab (the overview from start-up).
            switch (args.Button)
            {

                case BUTTONS.HELP:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonOverview":
                            // Each Help ID is stored as a resource string and parsed here;
                            // int.Parse throws a FormatException if the resource is not a whole
                            // number.
                            int overview = int.Parse(SOLLATRA.Properties.Resources.HELP_ID_OVERVIEW);
                            Commands.Help.Execute(overview, this);
                            break;
                        case "buttonLargeFiles":
                            int largefilefinder = int.Parse(SOLLATRA.Properties.Resources.HELP_ID_LARGEFILE);
                            Commands.Help.Execute(largefilefinder, this);
                            break;
                        case "buttonDuplicates":
                            int dupfilefinder = int.Parse(SOLLATRA.Properties.Resources.HELP_ID_DUPLICATE);
                            Commands.Help.Execute(dupfilefinder, this);
                            break;
                        case "buttonTempFiles":
                            int junkfilefinder = int.Parse(SOLLATRA.Properties.Resources.HELP_ID_JUNKFILE);
                            Commands.Help.Execute(junkfilefinder, this);
                            break;
                        case "buttonWebFiles":
                            int webfile = int.Parse(SOLLATRA.Properties.Resources.HELP_ID_WEBFILE);
                            Commands.Help.Execute(webfile, this);
                            break;
                    }
                    break;
                case BUTTONS.OPTIONS:
                    // Options ignores the tab and always navigates to a new settings page.
                    this.ShowSettingsPage();
                    break;
                // Rescan on the large-files and duplicates results is that tab's Back: a new scan
                // from its start page.
                case BUTTONS.RE_SCAN:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonLargeFiles":
                            this.PressBackBtnInLargeFilesFinder();
                            break;
                        case "buttonDuplicates":
                            this.PressBackBtnInDupFilesFinder();
                            break;
                    }
                    break;
                // Finish ends the web-files cleanup as its Cancel does.
                case BUTTONS.FINISH:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonWebFiles":
                            this.PressDoneBtnInWebFiles();
                            break;
                    }
                    break;
                // Only the overview result shows HOME_FIX; it returns to the overview start page.
                case BUTTONS.HOME_FIX:
                    this.PressDoneBtnInOverview();
                    break;
                case BUTTONS.BACK:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonOverview":
                            this.PressBackBtnInOverview();
                            break;
                        case "buttonLargeFiles":
                            this.PressBackBtnInLargeFilesFinder();
                            break;
                        case "buttonDuplicates":
                            this.PressBackBtnInDupFilesFinder();
                            break;
                        case "buttonTempFiles":
                            this.PressBackBtnInJunkFilesFinder();
                            break;
                        case "buttonWebFiles":
                            this.PressBackBtnInWebFiles();
                            break;
                        default:
                            //Click Back button when open SOLLATRA from LC directly
                            this.GoBackToDefaultPage();
                            break;
                    }
                    break;
                case BUTTONS.NEXT:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonWebFiles":
                            this.PressNextBtnInWebFiles();
                            break;
                    }
                    break;
                case BUTTONS.CANCEL:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonWebFiles":
                            this.PressCancelBtnInWebFiles();
                            break;
                    }
                    break;
                case BUTTONS.DONE:
                    switch (_selectedTabItem.Tag as string)
                    {
                        case "buttonOverview":
                               this.PressDoneBtnInOverview();
                            break;
                        case "buttonLargeFiles":
                            this.PressDoneBtnInLargeFilesFinder();
                            break;
                        case "buttonDuplicates":
                            this.PressDoneBtnInDupFinder();
                            break;
                        case "buttonTempFiles":
                            this.PressDoneBtnInJunkFilesFinder();
                            break;
                        case "buttonWebFiles":
                            this.PressDoneBtnInWebFiles();
                            break;
                        default:
                            // With no known tab tag, Done closes the main window directly, without
                            // calling Save here.
                            Application.Current.MainWindow.Close();
                            break;
                    }
                    break;
            }
        }
        private void GoBackToDefaultPage()
        {
            // Restores the content of the first mapped toggle that is checked. IsChecked == true
            // already implies HasValue, and if no toggle is checked the panel is left as it is.
            foreach (var tab in _mapTabContent.Where(tab => tab.Key.IsChecked == true && tab.Key.IsChecked.HasValue))
            {
                this.tabContent.Children.Clear();
                this.tabContent.Children.Add(tab.Value);
                break;
            }
        }
        /// <summary>
        /// Toogle the SelectedButton.
        /// </summary>
        /// <param name="b"></param>
        private void ToggleSelectedButton(ToggleButton b)
        {
            // Does nothing on the first selection, when no tab is remembered yet. Otherwise the
            // new button is stored before the old one is unchecked: OnTabItemUnchecked re-checks a
            // button only while it is still _selectedTabItem, so swapping these two lines would
            // keep the old tab checked.
            if (this._selectedTabItem != null)
            {
                var btn = this._selectedTabItem;
                this._selectedTabItem = b;
                btn.IsChecked = false;
            }
        }
        /// <summary>
        /// this method's call order：
        /// 1、Checked becomes false , then Click,and then Checked becomes True. 
        /// 2、The Last Checked becomes False. 
        /// </summary>
        /// <param name="sender">
        /// This is sender
        /// </param>
        /// <param name="e">
        /// This is e
        /// </param>
        private void OnTabItemChecked(object sender, RoutedEventArgs e)
        {
            // Checked fires for user clicks and also when code sets IsChecked, as the Goto and
            // Press methods do.
            ToggleButton b = sender as ToggleButton;
            // if this tabItem is set to selected when initialize 
            if (b == _selectedTabItem)
                return;
            // While ExpiredMessage can run, the tab change is refused. The button is unchecked
            // again, and its Unchecked handler leaves it off because it is not the selected tab;
            // then the message is shown.
            if (Commands.ExpiredMessage.CanExecute(null, this))
            {
                b.IsChecked = false;
                Commands.ExpiredMessage.Execute(null, this);
                return;
            }
            ToggleSelectedButton(b);
           
            // Also covers the first selection, for which ToggleSelectedButton stored nothing.
            this._selectedTabItem = b;
            this.SwitchTabItem(b);
        }

        /// <Summary>
        /// Avoid Checked becomes False from True. 
        /// </Summary>
        /// <param name="sender">
        /// This is sender
        /// </param>
        /// <param name="e">
        /// This is e
        /// </param>
        private void OnTabItemUnchecked(object sender, RoutedEventArgs e)
        {
           // it happends when you do not Choose another Button. Always echo True. 
            ToggleButton b = sender as ToggleButton;
            // Clicking the selected tab again would uncheck it, so it is re-checked here; the
            // Checked event this raises returns at once because the button is already selected. A
            // button unchecked by ToggleSelectedButton is no longer selected, so it stays off.
            b.IsChecked = b == _selectedTabItem;
        }

        /// <summary>
        /// Select one of main tabs and switch to its user control
        /// </summary>
        /// <param name="btn">
        /// The button which is clicked
        /// </param>
        private void SwitchTabItem(ToggleButton btn)
        {
            // A button without a Tag is ignored and the current content stays in the panel.
            if (btn.Tag == null)
            {
                return;
            }
            if (this.tabContent != null && this.tabContent.Children.Count > 0)
            {
                // Errors while clearing are swallowed, so the new control is still added.
                try
                {
                    this.tabContent.Children.Clear();
                }
                catch (Exception)
                {
                }
            }
            // Every tab except the overview is reset to its start page on each switch, so leaving
            // a tab and coming back loses its current page; an unknown Tag leaves the panel empty.
            switch (btn.Tag as string)
            {
                case "buttonOverview":
                    this.tabContent.Children.Add(this._itemOverview);
                    break;

                case "buttonLargeFiles":
                    tabContent.Children.Add(this._itemLargeFiles);

                    LargeFilesFinderViewModel.LargeFilesVM.TaskState = LargeFilesFinderViewModel.LargeFilesTaskState.Ready;
                    _itemLargeFiles.SwitchPage();

                    break;
                case "buttonDuplicates":
                    this.tabContent.Children.Add(this._itemDupFinder);
                    this._itemDupFinder.GotoDupStartPage();
                    break;

                case "buttonTempFiles":
                    tabContent.Children.Add(this._itemJunk);
                    this._itemJunk.GotoJunkStartPage();
                    break;

                case "buttonWebFiles":
                    this.tabContent.Children.Add(_itemWebFiles);
                    this._itemWebFiles.GotoWebStartPage();
                    break;
            }
        }

        #region ******* Status *******

        /// <summary>
        /// Enables or disables every tab except the one named, then sets the bar: Help, Options and
        /// Done for the overview, large files and duplicates, and Help and Done for junk and web
        /// files. An unknown name changes nothing.
        /// </summary>
        public void SetTabToggleButtonStatus(String currentTab, bool isEnabled)
        {
            switch (currentTab)
            {
                case "Overview":
                    // The overview case also colours the large-files tab blue and always leaves
                    // the overview tab enabled.
                    this.buttonLargeFiles.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                    this.buttonLargeFiles.IsEnabled = isEnabled;
                    this.buttonDuplicates.IsEnabled = isEnabled;
                    this.buttonTempFiles.IsEnabled = isEnabled;
                    this.buttonWebFiles.IsEnabled = isEnabled;
                    this.buttonOverview.IsEnabled = true;
                    this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
                    break;
                case "LargeFilesFinder":
                    this.buttonOverview.IsEnabled = isEnabled;
                    this.buttonDuplicates.IsEnabled = isEnabled;
                    this.buttonTempFiles.IsEnabled = isEnabled;
                    this.buttonWebFiles.IsEnabled = isEnabled;
                    this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
                    break;
                case "DuplicateFilesFinder":
                    this.buttonOverview.IsEnabled = isEnabled;
                    this.buttonLargeFiles.IsEnabled = isEnabled;
                    this.buttonTempFiles.IsEnabled = isEnabled;
                    this.buttonWebFiles.IsEnabled = isEnabled;
                    this.SetWizardBar(BUTTONS.HELP | BUTTONS.OPTIONS | BUTTONS.DONE);
                    break;
                case "JunkFilesCleaner":
                    this.buttonOverview.IsEnabled = isEnabled;
                    this.buttonLargeFiles.IsEnabled = isEnabled;
                    this.buttonDuplicates.IsEnabled = isEnabled;
                    this.buttonWebFiles.IsEnabled = isEnabled;
                    this.SetWizardBar(BUTTONS.HELP | BUTTONS.DONE);
                    break;
                case "WebFilesCleaner":
                    this.buttonOverview.IsEnabled = isEnabled;
                    this.buttonLargeFiles.IsEnabled = isEnabled;
                    this.buttonDuplicates.IsEnabled = isEnabled;
                    this.buttonTempFiles.IsEnabled = isEnabled;
                       this.SetWizardBar(BUTTONS.HELP | BUTTONS.DONE);
                       break;
            } 
        }       
        #endregion
    }
}

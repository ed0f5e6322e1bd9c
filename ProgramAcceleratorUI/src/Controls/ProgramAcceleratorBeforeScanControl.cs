/*
 * Drives the accelerator page through its before-scan, scanning, results and fixing stages. A scan
 * click resets ManagedPAEngine, keeps its Instance in the engine field and subscribes to its
 * progress, item-change and fix-completed events. The progress and fix-completed paths queue their
 * UI updates through the Dispatcher. The item grid control calls back into CheckAll, IsAllChecked
 * and DataGridRowItemCheckChanged, which read and set Selected on the engine's PAItems_DataGrid
 * and keep category rows and FixNowButtonEnabled in step. Fix Now relies on the FixAllCompleted
 * subscription that a scan click makes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

using BELVIVEL;
using BELVIVEL.Common;
using BELVIVEL.Controls;

using ProgramAcceleratorUI.Classes;
using ProgramAcceleratorUI.Properties;
using System.Windows.Threading;
using System.Linq.Expressions;

namespace ProgramAcceleratorUI.Controls
{
    /// <summary>
    /// Wraps the Routed Commands for the Accelerator Optimization Tasks Page
    /// </summary>
    public partial class ProgramAcceleratorBeforeScanControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through NotifyPropertyChanged, mostly with property names handed over by the
        /// engine's PAItems_PropertyChangedEvent, so bindings against this control refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        #region RoutedCommands

        public static RoutedCommand StopCommand = new RoutedCommand();
        public static RoutedCommand FixNowCommand = new RoutedCommand();

        /// <summary>
        /// Start the Scanning Engine on a different thread
        /// </summary>
        public static RoutedCommand ScanNow_ScanButtonCommand = new RoutedCommand();

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Reference to the engine if it exists
        /// </summary>
        private ManagedPAEngine engine;

        /// <summary>
        /// Plain accessor over the engine field; OnFixAllCompleted_Event reads the item list
        /// through it, so assigning a different engine changes which items that handler clears.
        /// </summary>
        public ManagedPAEngine Engine
        {
            get
            {
                return engine;
            }
            set
            {
                engine = value;
            }
        }

        /// <summary>
        /// Currently scanning item
        /// </summary>
        private PAItem currentScanningItem;

        #endregion

        #region CTOR

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgramAcceleratorBeforeScanControl()
        {
            // Any exception, including one from InitializeComponent, is swallowed; if
            // InitializeComponent throws, the three delegates below are never assigned.
            try
            {
                InitializeComponent();

                // Hands the grid control its callbacks: its select-all checkbox setter calls
                // CheckAll, its getter calls IsAllChecked, and a row checkbox change calls
                // DataGridRowItemCheckChanged.
                AcceleratableItems_DataGrid.CheckAllItems = new ScanDataGridInfo.CheckAllItems_Delegate(CheckAll);
                AcceleratableItems_DataGrid.GetAllItemsChecked = new ScanDataGridInfo.GetAllItemsChecked_Delegate(IsAllChecked);
                AcceleratableItems_DataGrid.RowItemCheckStateChanged = new ScanDataGridInfo.RowItemCheckStateChanged_Delegate(DataGridRowItemCheckChanged);
            }
            catch (Exception)
            {}
        }
        #endregion

        #region Wizard Bar
        /// <summary>
        /// Called when the wizard button (exit, stop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void OnWizardButton( object sender, RoutedEventArgs eventArgs)
        {
            WizardButtonEventArgs args = eventArgs as WizardButtonEventArgs;
            
            switch (args.Button)
            {
                case BUTTONS.EXIT:
                case BUTTONS.CANCEL:

                    // Tests the lowercase instance member rather than the Instance property; when
                    // it is null the engine's exit action is skipped and the Done command closes
                    // the page instead.
                    if (ManagedPAEngine.instance != null)
                    {
                        ManagedPAEngine.Instance.DoExitAction(sender);
                    }
                    else
                    {
                        // CLose button of dialog (not triggered by close action so some  messageboce effect is lost)
                        Commands.Done.Execute(sender, null);
                    }
                    break;

                case BUTTONS.STOP:
                    {
                        // Stopping from the wizard bar leaves only EXIT and HELP visible and
                        // enabled, dropping the STOP that OnOptimizationHeaderBannerFixNow had
                        // shown.
                        ManagedPAEngine.Instance.StopEngine();
                        wizardBar_Control.Show = BUTTONS.EXIT | BUTTONS.HELP;
                        wizardBar_Control.Enable = BUTTONS.EXIT | BUTTONS.HELP;
                        break;
                    }

                // CUSTOM_CONTROL4 and CUSTOM_CONTROL5 are handled as pause and resume of the
                // engine.
                case BUTTONS.CUSTOM_CONTROL4:
                    {
                        ManagedPAEngine.Instance.PauseEngine();
                        break;
                    }

                case BUTTONS.CUSTOM_CONTROL5:
                    {
                        ManagedPAEngine.Instance.ResumeEngine();
                        break;
                    }

                case BUTTONS.HELP:
                    {
                        Commands.Help.Execute(630, null);
                        break;
                    }
            }
        }
        #endregion

        #region Scan Now

        /// <summary>
        /// The scan button was clicked...start the engine
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScanNowButtonClick(object sender, ExecutedRoutedEventArgs e)
        {
            // Swaps the start panel and result beakers for the progress panel;
            // engine_ScanProgressChangedEvent only acts while this progress panel stays visible.
            ScanNow_Control.Visibility = Visibility.Collapsed;
            OptimizationStatusBeakers_Control.Visibility = Visibility.Collapsed;
            ScanningProgress_Control.Visibility = Visibility.Visible;
            AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_PROGRAMISSCANNING;
            // EXIT stays disabled for the scan; ScanningCompleted, OnScanProgressControlStop and
            // the STOP button enable it again.
            wizardBar_Control.Disable = BUTTONS.EXIT;

            // Reset runs before Instance is read, so the field and the subscriptions below refer
            // to the instance that Instance returns after the reset.
            ManagedPAEngine.Reset();
            engine = ManagedPAEngine.Instance;
            // These subscriptions are where the page is hooked to the engine's events, so Fix Now
            // completion is handled only after a scan click has run.
            engine.ScanProgressChangedEvent += new ManagedPAEngine.ScanProgressChangedHandler(engine_ScanProgressChangedEvent);
            engine.PAItems_PropertyChangedEvent += new ManagedPAEngine.PAItems_PropertyChangedHandler(engine_PAItems_PropertyChangedEvent);
            engine.FixAllCompleted += new ManagedPAEngine.FixAllCompletedHandler(OnFixAllCompleted_Event);
        }

        /// <summary>
        /// The scan has finished...display the results
        /// </summary>
        private void ScanningCompleted()
        {
            // Queued on the Dispatcher so it can be called from the engine's progress handler and
            // still update the controls on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ScanningProgress_Control.StopEngine_Button.IsEnabled = false;
                    ScanningProgress_Control.CircularWaitingBar.Running = false;
                    ScanNow_Control.Visibility = Visibility.Collapsed;
                    ScanningProgress_Control.Visibility = Visibility.Collapsed;
                    OptimizationStatusBeakers_Control.Visibility = Visibility.Visible;
                    HeaderBannerDescription.Visibility = Visibility.Collapsed;
                    HeaderOptimizationBanner.Visibility = Visibility.Visible;
                    wizardBar_Control.Enable = BUTTONS.EXIT | BUTTONS.HELP;
                    // A fully optimized result leaves nothing to fix: select-all is disabled, the
                    // progress value is pinned at 100 and Fix Now is hidden behind a
                    // congratulation callout.
                    if (ManagedPAEngine.Instance.IsFullyOptimized())
                    {
                        AcceleratableItems_DataGrid.SelectAll_CheckBox_Enabled = false;
                        engine.iFixingProgressStatusPercent = 100;
                        HeaderOptimizationBanner.FixNow_Button.Visibility = Visibility.Collapsed;
                        AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_FINISHEDOPTIMIZE;
                        OptimizationStatusBeakers_Control.RightTitleBar.Text = ProgramAcceleratorUI.Properties.Resources.IDS_OPTIMIZEDONE;

                        HeaderOptimizationBanner.CalloutText.Text = ProgramAcceleratorUI.Properties.Resources.IDS_CONGRATULATION;
                        HeaderOptimizationBanner.Callout1.Severity = BELVIVEL.Controls.Severity.INFO;


                    }
                    else
                    {
                        // Otherwise select-all is enabled and the header asks the user to pick
                        // items to fix.
                        AcceleratableItems_DataGrid.SelectAll_CheckBox_Enabled = true;
                        AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_SELECTITEMS;
                    }
                return;
                } ));
        }

        /// <summary>
        /// The Progress of the engine has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void engine_ScanProgressChangedEvent(object sender, ManagedPAEngine.ProgressChangedArgs e)
        {
            // Progress is ignored once the panel is hidden, such as after ScanningCompleted has
            // switched to the results view.
            if (ScanningProgress_Control.Visibility == Visibility.Visible)
            {
                ScanningProgress_Control.UpdateCurrentItemText(e);
                BringCurrentItemIntoView(e.PAItem);
                // Done switches to the results view only while an engine is held; the final report
                // still updates the item text and scroll position first.
                if (e.Done)
                {
                    if (engine != null)
                    {
                        ScanningCompleted();
                    }
                }
            }


        }

        void engine_PAItems_PropertyChangedEvent(bool bRebindData, string sNotifyPropertyChanged_String)
        {
            // When asked, the grid's DataContext is pointed at the engine's PAItems_DataGrid
            // again, so a replaced list is picked up.
            if (bRebindData == true)
            {
                AcceleratableItems_DataGrid.DataContext = engine.PAItems_DataGrid;
            }

            // The name is forwarded unchanged through this control's PropertyChanged, whether or
            // not a rebind happened.
            NotifyPropertyChanged(sNotifyPropertyChanged_String);

        }
        #endregion

        #region Misc Helpers
        /// <summary>
        /// Attaches the property changed handler
        /// </summary>
        /// <param name="sPropertyName"></param>
        private void NotifyPropertyChanged(String sPropertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        /// <summary>
        /// This brings the scanning item into view so the user will  know its searching
        /// </summary>
        /// <param name="item"></param>

        private void BringCurrentItemIntoView(PAItem item)
        {
            // A null item, for example a progress report without one, leaves the grid where it is.
            if (item != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // Finds the item's index by reference in the engine's list because
                        // ContainerFromIndex needs an index; with the item at index 3 and a
                        // different currentScanningItem, row 3 is scrolled into view and the loop
                        // stops.
                        for (int i = 0; i < engine.PAItems_DataGrid.Count; i++)
                        {
                            // Comparing with currentScanningItem skips scrolling again when
                            // repeated reports name the same item.
                            if (currentScanningItem != item && item == engine.PAItems_DataGrid[i])
                            {
                                // With WPF row virtualization a row far off-screen may have no
                                // container yet, so ContainerFromIndex can return null and that
                                // scroll is skipped.
                                DataGridRow row = AcceleratableItems_DataGrid.GetDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                                if (row != null)
                                {
                                    row.BringIntoView();
                                }
                                // Recorded even when no row was found, so later reports for the
                                // same item do not retry the scroll.
                                currentScanningItem = item;
                                break;
                            }
                        }
                    }));
            }
        }
        #endregion
        #region DataGrid
        /// <summary>
        /// This is when the check all checkbox has been clicked
        /// </summary>
        /// <param name="eventArgs"></param>
        private void CheckAll(bool isChecked)
        {

            // Only items with OptimizeNeeded follow the select-all box; others keep their Selected
            // value, and with no engine nothing changes.
            if (engine != null)
            {
                foreach (PAItem item in engine.PAItems_DataGrid)
                {
                    if (item.OptimizeNeeded)
                    {
                        item.Selected = isChecked;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Reports true when every item with OptimizeNeeded is selected, and also when no item
        /// needs optimizing or the list is empty; false with no engine.
        /// </summary>
        private bool IsAllChecked()
        {
            if (engine != null)
            {
                foreach (PAItem item in engine.PAItems_DataGrid)
                {
                    if (item.OptimizeNeeded && !item.Selected)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The user stopped the engine before it was done scanning / fixing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnScanProgressControlStop(object sender, ExecutedRoutedEventArgs e)
        {
            // The stop and the panel updates are queued on the Dispatcher, so when this handler
            // runs on the UI thread the EXIT and HELP enabling after the call happens before them.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal , new Action(() =>
                {
                    try
                    {
                        // An exception from StopEngine or the panel updates is swallowed, skipping
                        // whatever follows it in the block.
                        if (ManagedPAEngine.Instance != null)
                        {
                            ManagedPAEngine.Instance.StopEngine();
                        }
                        // Panel texts switch to the stopped state only while scanning progress is
                        // shown; the spinner stops and the stop button is disabled.
                        if (ScanningProgress_Control.Visibility == Visibility.Visible)
                        {
                            ScanningProgress_Control.CurrentItem.Text = ProgramAcceleratorUI.Properties.Resources.IDS_STOPPED;
                            ScanningProgress_Control.CurrentItem.ToolTip = ProgramAcceleratorUI.Properties.Resources.IDS_STOPPED;
                            ScanningProgress_Control.ScanProgress_TextBlcok.Text = ProgramAcceleratorUI.Properties.Resources.IDS_SCANSTOPPEDBYUSER;
                            ScanningProgress_Control.StopEngine_Button.Content = ProgramAcceleratorUI.Properties.Resources.IDS_STOPPED;
                            ScanningProgress_Control.StopEngine_Button.IsEnabled = false;
                            ScanningProgress_Control.CircularWaitingBar.Running = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }));
            wizardBar_Control.Enable = BUTTONS.EXIT | BUTTONS.HELP;
        }

        /// <summary>
        /// Fix Now
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOptimizationHeaderBannerFixNow(object sender, ExecutedRoutedEventArgs e)
        {

            // Check for Expired Version Message
            if (Commands.ExpiredMessage.CanExecute(null, this))
            {
                Commands.ExpiredMessage.Execute(null, this);
                // When the expired message is shown, the fix is abandoned before any UI or engine
                // state changes.
                return;
            }

            // Puts the banner into its fixing state: the button shows the fixing text and is
            // disabled; OnFixAllCompleted_Event later either hides it or resets its text.
            HeaderOptimizationBanner.Visibility =  Visibility.Visible;
            HeaderOptimizationBanner.FixNow_Button.Content = ProgramAcceleratorUI.Properties.Resources.IDS_FIXING;
            HeaderOptimizationBanner.FixNow_Button.IsEnabled = false;

            AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_PROGRAMSLIST;
            OptimizationStatusBeakers_Control.RightTitleBar.Text = ProgramAcceleratorUI.Properties.Resources.IDS_OPTIMIZATIONINPROGRESS;
            // Select-all stays disabled during fixing; OnFixAllCompleted_Event re-enables it only
            // when work remains.
            AcceleratableItems_DataGrid.SelectAll_CheckBox_Enabled = false;

            wizardBar_Control.Show = BUTTONS.STOP | BUTTONS.HELP;
            wizardBar_Control.Enable = BUTTONS.STOP | BUTTONS.HELP;

            // The completed-fix counter is zeroed before StartFixingAllSelectedItems, so counting
            // starts fresh for this run.
            ManagedPAEngine.Instance.FixCountCompleted = 0;
            ManagedPAEngine.Instance.StartFixingAllSelectedItems();
        }

        /// <summary>
        /// Fired when the async fixing has completed
        /// </summary>
        /// <param name="e"></param>
        private void OnFixAllCompleted_Event()
        {
            // Runs on the Dispatcher; the bar goes back to EXIT and HELP whichever way the fix
            // ended.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    wizardBar_Control.Show = BUTTONS.EXIT | BUTTONS.HELP;
                    wizardBar_Control.Enable = BUTTONS.EXIT | BUTTONS.HELP;

                    // The selected items are copied to an array first, so the query is fully
                    // evaluated before any Selected flag is cleared.
                    var queryItems = from item in Engine.PAItems_DataGrid where item.Selected select item;
                    var arrItemsSelected = queryItems.ToArray<PAItem>();

                    // Every selected item is unchecked after a fix, whether or not it still needs
                    // optimizing.
                    foreach (PAItem item in arrItemsSelected)
                    {
                        item.Selected = false;
                    }

                    // Matches the fully optimized branch of ScanningCompleted: progress pinned at
                    // 100, Fix Now hidden, congratulation callout.
                    if (ManagedPAEngine.Instance.IsFullyOptimized())
                    {
                        engine.iFixingProgressStatusPercent = 100;
                        HeaderOptimizationBanner.FixNow_Button.Visibility = Visibility.Collapsed;
                        AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_FINISHEDOPTIMIZE;
                        OptimizationStatusBeakers_Control.RightTitleBar.Text = ProgramAcceleratorUI.Properties.Resources.IDS_OPTIMIZEDONE;
                        AcceleratableItems_DataGrid.SelectAll_CheckBox_Enabled = false;

                        HeaderOptimizationBanner.CalloutText.Text = ProgramAcceleratorUI.Properties.Resources.IDS_CONGRATULATION;

                        HeaderOptimizationBanner.Callout1.Severity = BELVIVEL.Controls.Severity.INFO;

                    }
                    else
                    {
                        // When items still need fixing, the progress value is set to NaN, the
                        // button text returns to Fix Now, select-all is enabled and
                        // FixNowButtonEnabled is cleared, since no item is selected any more.
                        engine.iFixingProgressStatusPercent = Double.NaN;
                        AcceleratableItems_DataGrid.DataGridDescriptionHeader_TextBlock.Text = ProgramAcceleratorUI.Properties.Resources.IDS_PROGRAMSLIST;
                        OptimizationStatusBeakers_Control.RightTitleBar.Text = ProgramAcceleratorUI.Properties.Resources.IDS_OPTIMIZATIONSNEEDED;
                        HeaderOptimizationBanner.FixNow_Button.Content = ProgramAcceleratorUI.Properties.Resources.IDS_FIXNOW;
                        AcceleratableItems_DataGrid.SelectAll_CheckBox_Enabled = true;
                        engine.FixNowButtonEnabled = false;
                    }
                } ));
        }

        /// <summary>
        /// Keeps category rows and their items in step after a row checkbox change, working from
        /// the grid's currently selected item, then sets FixNowButtonEnabled from whether any
        /// needed item is selected.
        /// </summary>
        private void DataGridRowItemCheckChanged()
        {
            Boolean bAtLeastOneSelected = false;
            // With no selected row SelectedPAItem is null and only the Fix Now check below runs.
            PAItem SelectedPAItem = (PAItem)AcceleratableItems_DataGrid.AcceleratableItems.SelectedItem;

            if (SelectedPAItem != null)
            {
                // A category row pushes its own Selected to every non-category item of that
                // category that needs optimizing; the category row itself is untouched.
                if (SelectedPAItem.IsCategory)
                {
                    foreach (PAItem PAItem in engine.PAItems_DataGrid)
                    {
                        if (PAItem.Category == SelectedPAItem.Category)
                        {
                            if ((PAItem.OptimizeNeeded) && (!PAItem.IsCategory))
                            {
                                PAItem.Selected = SelectedPAItem.Selected;
                            }
                        }
                    }
                }
                else
                {
                    // An item row instead recomputes its category row: bAllItemsSelected turns
                    // false at the first unselected item in the category that needs optimizing.
                    PAItem pCategoryItem = null;

                    Boolean bAllItemsSelected = true;
                    foreach (PAItem PAItem in engine.PAItems_DataGrid)
                    {
                        if (PAItem.Category == SelectedPAItem.Category)
                        {
                            if (PAItem.IsCategory)
                            {
                                pCategoryItem = PAItem;
                                // Both breaks stop the scan once the category row is found and an
                                // unselected needed item is known, since bAllItemsSelected only
                                // ever goes from true to false.
                                if (bAllItemsSelected == false)
                                {
                                    // No point in checking if we dont need stuff
                                    break;
                                }
                            }
                            else
                            {
                                if ((PAItem.OptimizeNeeded) && (!PAItem.Selected))
                                {
                                    bAllItemsSelected = false;
                                    if (pCategoryItem != null)
                                        break;
                                }
                            }
                        }
                    }
                    // Example: category A holds item x selected and item y needed but unselected,
                    // so bAllItemsSelected is false and a checked category row A is unchecked; it
                    // is written only when the value differs.
                    if ((pCategoryItem != null) && (pCategoryItem.Selected != bAllItemsSelected))
                    {
                        pCategoryItem.Selected = bAllItemsSelected;
                    }


                }
            }

            //  Check All
            foreach (PAItem item in engine.PAItems_DataGrid)
            {
                if (item.OptimizeNeeded && item.Selected)
                {
                    bAtLeastOneSelected = true;
                    break;
                }
            }

            // FixNowButtonEnabled is written only when it differs from whether at least one needed
            // item is selected across the whole list.
            if (engine.FixNowButtonEnabled != bAtLeastOneSelected)
            {
                engine.FixNowButtonEnabled = bAtLeastOneSelected;
            }

        }
    }
}

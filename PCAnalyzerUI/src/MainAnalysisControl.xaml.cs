/*
 * Hosts four analysis views (general, startup, active and shutdown) behind four toggle buttons and
 * swaps the chosen view into the dockContent panel. The constructor disables the buttons and
 * starts a worker that only posts LoadData back to the dispatcher. LoadData creates and shows the
 * general view, enables the buttons and keeps a wait cursor until the view reports it has loaded.
 * Each Checked handler records the new button in m_SelectedButton and creates its view once,
 * reusing it afterwards. The Unchecked handlers keep the selected button checked.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BELVIVEL.Common;
using static BELVIVEL.Common.Commands;
using BELVIVEL.Common.Interop;
using BELVIVEL.Controls;
using PCAnalyzerEngine;
using PCAnalyzerUI.Controls;
using PCAnalyzerUI.Dialogs;
using ProgramAcceleratorUI.Classes;
using Microsoft.Win32;
using System.ServiceProcess;
using System.ComponentModel;

namespace PCAnalyzerUI
{
    public partial class MainAnalysisControl : UserControl, IDisposable
    {

        /// <summary>
        /// The button whose view is shown. The Unchecked handlers compare against it to decide
        /// whether to re-check a button.
        /// </summary>
        private ToggleButton m_SelectedButton;
        /// <summary>
        /// Views are built on first selection and then reused, so switching back keeps their state
        /// until Dispose drops the references.
        /// </summary>
        private GeneralAnalysisControl m_GeneralAnalysis;
        private StartupShutdownAnalysisControl m_StartupAnalysis;
        private StartupShutdownAnalysisControl m_ShutdownAnalysis;
        private ActiveAnalysisControl m_ActiveAnalysis;
        private LoadingControl m_LoadingAnimationControl;
        public delegate void OnDataLoadedEventHandler();
        public event OnDataLoadedEventHandler DataLoaded;
        public MainAnalysisControl()
        {
            InitializeComponent();
            // The buttons stay disabled until LoadData runs on the UI thread, so no view can be
            // chosen before the general view exists.
            buttonGeneral.IsEnabled = false;
            buttonStartup.IsEnabled = false;
            buttonActive.IsEnabled = false;
            buttonShutdown.IsEnabled = false;

            Globals.FlushMessageQueue();
            
            // DoWork only posts LoadData to the dispatcher. The constructor therefore returns at
            // once, and the loading happens later on the UI thread at background priority.
            BackgroundWorker loader = new BackgroundWorker();
            loader.DoWork +=new DoWorkEventHandler(InitControl);
            loader.RunWorkerAsync();
        }

        ~MainAnalysisControl()
        {
        }
        public void InitControl(object sender, DoWorkEventArgs e) 
        {
            LoadData(this, new DoWorkEventArgs(null));                
        }


        private void buttonGeneral_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;

            if (tb == m_SelectedButton)
            {
                return;
            }

            // For performance, by-pass to adjust the selection unit of the data grid
            ToggleDataGridSelectionUnit(DataGridSelectionUnit.Cell);

            // Cell has just been set on the grid of the view being removed. After this Clear the
            // panel is empty, so the FullRow call below returns without touching any grid.
            dockContent.Children.Clear();

            ToggleDataGridSelectionUnit(DataGridSelectionUnit.FullRow);
            
            wizardBar.Show = BUTTONS.ButtonHelp | BUTTONS.ButtonOption |
                             BUTTONS.ButtonCancel;
            // ToggleSelectedButton switches m_SelectedButton to tb before unchecking the old
            // button. The old button's Unchecked handler then sees it is no longer selected and
            // lets it stay unchecked.
            ToggleSelectedButton(tb);
            // Assigned again because ToggleSelectedButton only updates m_SelectedButton when a
            // previous button existed.
            m_SelectedButton = buttonGeneral;
            if (m_GeneralAnalysis == null)
            {
                m_GeneralAnalysis = new GeneralAnalysisControl();
            }
            dockContent.Children.Clear();
            dockContent.Children.Add(m_GeneralAnalysis);
        }

        private void buttonStartup_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;

            if (tb == m_SelectedButton)
            {
                return;
            }
            
            // When the expired-message command can run, the view is refused: the button is
            // unchecked, the message is shown and m_SelectedButton is left unchanged.
            if (ExpiredMessage.CanExecute(null, this))
            {
                tb.IsChecked = false;

                ExpiredMessage.Execute(null, this);

                return;
            }
            // Show wait cursor because loading UI takes some time
            Cursor = Cursors.Wait;

            // For performance, by-pass to adjust the selection unit of the data grid
            ToggleDataGridSelectionUnit(DataGridSelectionUnit.Cell);

            dockContent.Children.Clear();

            ToggleDataGridSelectionUnit(DataGridSelectionUnit.FullRow);
            
            wizardBar.Show = BUTTONS.ButtonHelp | BUTTONS.ButtonOption |
                             BUTTONS.ButtonCancel;
            ToggleSelectedButton(tb);

            m_SelectedButton = buttonStartup;

            if (m_StartupAnalysis == null)
            {
                m_StartupAnalysis = new StartupShutdownAnalysisControl(PM_STATE.PM_STARTUP);
                // The handler resets the wait cursor set above. It is attached once, when the view
                // is first created.
                m_StartupAnalysis.OnUILoaded += new StartupShutdownAnalysisControl.UILoadedEventHandler(this.OnStartupControlLoaded);
            }
            
            dockContent.Children.Clear();
            dockContent.Children.Add(m_StartupAnalysis);
         
        }

        public void OnStartupControlLoaded() 
        {
            // BeginInvoke moves the cursor reset onto the UI thread, so the reset works whichever
            // thread raises OnUILoaded.
            this.Dispatcher.BeginInvoke(new Action(() => {
                Cursor = Cursors.Arrow;
            }));
        }

        /// <summary>
        /// Takes the first DataGrid that Globals.FindChildren yields under the view in the panel
        /// and sets its selection unit. It does nothing when the panel is empty or holds no grid.
        /// </summary>
        private void ToggleDataGridSelectionUnit(DataGridSelectionUnit selectionUnit) 
        {
            DataGrid dg = null;
            if (dockContent.Children.Count == 0)
            {
                return;
            }
            foreach (DataGrid listView in Globals.FindChildren<DataGrid>(dockContent.Children[0]))
            {
                dg = listView;
                break;
            }
            if (dg != null)
            {
                dg.SelectionUnit = selectionUnit;  
            }
        }

        private void buttonActive_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;

            if (tb == m_SelectedButton)
            {
                return;
            }
            
            if (ExpiredMessage.CanExecute(null, this))
            {
                tb.IsChecked = false;

                ExpiredMessage.Execute(null, this);

                return;
            }
            wizardBar.Show = BUTTONS.ButtonHelp | BUTTONS.ButtonOption |
                             BUTTONS.ButtonCancel;
            ToggleSelectedButton(tb);
            m_SelectedButton = buttonActive;

            if (m_ActiveAnalysis == null)
            {
                m_ActiveAnalysis = new ActiveAnalysisControl();
            }
            ToggleDataGridSelectionUnit(DataGridSelectionUnit.Cell);

            dockContent.Children.Clear();
            dockContent.Children.Add(m_ActiveAnalysis);
            // ToggleSelectedButton has already emptied the panel, so the Cell call above returns
            // at once. This call sets FullRow on the grid of the view just added.
            ToggleDataGridSelectionUnit(DataGridSelectionUnit.FullRow);
        }

        private void buttonShutdown_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;

            if (tb == m_SelectedButton)
            {
                return;
            }
            
            if (ExpiredMessage.CanExecute(null, this))
            {
                tb.IsChecked = false;

                ExpiredMessage.Execute(null, this);

                return;
            }

            wizardBar.Show = BUTTONS.ButtonHelp | BUTTONS.ButtonOption |
                             BUTTONS.ButtonCancel;

            ToggleSelectedButton(tb);
            m_SelectedButton = buttonShutdown;

            // The shutdown view is built in a dispatcher callback queued from a worker, so this
            // handler returns before the view is added. m_SelectedButton is already set, so a
            // quick re-click is ignored.
            BackgroundWorker w = new BackgroundWorker();
            w.DoWork +=new DoWorkEventHandler(
                delegate(object sx, DoWorkEventArgs ex) {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (m_ShutdownAnalysis == null)
                        {
                            m_ShutdownAnalysis = new StartupShutdownAnalysisControl(PM_STATE.PM_SHUTDOWN);
                        }
                        ToggleDataGridSelectionUnit(DataGridSelectionUnit.Cell);

                        dockContent.Children.Clear();

                        dockContent.Children.Add(m_ShutdownAnalysis);
                        ToggleDataGridSelectionUnit(DataGridSelectionUnit.FullRow);

                    }));
                }
            );
            w.RunWorkerAsync();
        }

        /// <summary>
        /// Empties the panel and unchecks the previously selected button. m_SelectedButton is
        /// switched to b before IsChecked is cleared, so the old button's Unchecked handler does
        /// not re-check it.
        /// </summary>
        private void ToggleSelectedButton(ToggleButton b)
        {
            if (dockContent != null && dockContent.Children.Count > 0)
            {
                try
                {
                    dockContent.Children.Clear();
                }
                catch (Exception )
                {   
                }
            }

            if (m_SelectedButton != null)
            {
                ToggleButton oldButton = m_SelectedButton;

                m_SelectedButton = b;

                oldButton.IsChecked = false;
            }
        }

        /// <summary>
        /// If the selected button gets unchecked, it is checked again, so a click cannot leave no
        /// view selected. Any other button stays unchecked.
        /// </summary>
        private void buttonGeneral_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == m_SelectedButton)
            {
                tb.IsChecked = true;
            }
            else
            {
                tb.IsChecked = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The log started here is closed by LogFinish in the cancel branch of OnWizardButton.
            MxLogger.LogStart();
        }

        private void LoadData(object sender, DoWorkEventArgs e)
        {
            // m_SelectedButton is set to buttonGeneral before IsChecked, so a Checked handler that
            // compares against it, as buttonGeneral_Checked does, returns at once. That is why the
            // view is added here directly.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // Show wait cursor because loading UI takes some time
                Cursor = Cursors.Wait;

                Globals.FlushMessageQueue();
                if (m_GeneralAnalysis == null)
                {
                    m_GeneralAnalysis = new GeneralAnalysisControl();
                }
                // OnGeneralAnalysisLoaded resets the wait cursor set above once the view reports
                // it has loaded.
                m_GeneralAnalysis.UILoaded += new GeneralAnalysisControl.UILoadedEventHandler(OnGeneralAnalysisLoaded);

                buttonGeneral.IsEnabled = true;
                buttonStartup.IsEnabled = true;
                buttonActive.IsEnabled = true;
                buttonShutdown.IsEnabled = true;

                m_SelectedButton = buttonGeneral;
                buttonGeneral.IsChecked = true;
                dockContent.Children.Clear();
                dockContent.Children.Add(m_GeneralAnalysis);
                Globals.FlushMessageQueue();
            }));
        }

        public void OnGeneralAnalysisLoaded() {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            { 
                Cursor = Cursors.Arrow;
                Globals.FlushMessageQueue();
            }));
            
        }

        /// <summary>
        /// Unlike OnStartupControlLoaded, this changes the button and cursor directly, so it has to
        /// be called on the UI thread.
        /// </summary>
        public void OnStartupAnalysisLoaded() {
                buttonStartup.IsChecked = true;
                
                Globals.FlushMessageQueue();
                Cursor = Cursors.Arrow;
        }

        private void OnWizardButton(object sender, RoutedEventArgs e)
        {
            WizardButtonEventArgs we = e as WizardButtonEventArgs;

            try
            {
                // Only InvalidOperationException is caught. If one is thrown, e.Handled is left
                // unset.
                switch (we.Button)
                {
                    case BUTTONS.ButtonOption:
                        // ShowDialog is modal and blocks here until the settings dialog closes.
                        BasicSettingsDialog d = new BasicSettingsDialog();
                        d.Width = 600;
                        d.WindowStyle = WindowStyle.None;
                        d.ShowDialog();
                        break;

                    case BUTTONS.ButtonHelp:

                        // The help topic comes from the first view, in the order general, startup,
                        // active, shutdown, that exists and is visible. If none is, no help is
                        // shown.
                        if (m_GeneralAnalysis != null && m_GeneralAnalysis.IsVisible)
                        {
                            Help.Execute("623", this);
                        }
                        else if (m_StartupAnalysis != null && m_StartupAnalysis.IsVisible)
                        {
                            Help.Execute("624", this);
                        }
                        else if (m_ActiveAnalysis != null && m_ActiveAnalysis.IsVisible)
                        {
                            Help.Execute("625", this);
                        }
                        else if (m_ShutdownAnalysis != null && m_ShutdownAnalysis.IsVisible)
                        {
                            Help.Execute("626", this);
                        }
                        break;

                    case BUTTONS.ButtonCancel:
                        // Closes the log started in UserControl_Loaded before the Done command
                        // runs.
                        MxLogger.LogFinish();

                        Done.Execute(null, this);
                        break;
                }
                e.Handled = true;
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void buttonGeneral_Unchecked_1(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == m_SelectedButton)
            {
                tb.IsChecked = true;
            }
            else
            {
                tb.IsChecked = false;
            }
        }

        /// <summary>
        /// Same rule as buttonGeneral_Unchecked, applied to the startup button.
        /// </summary>
        private void buttonStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == m_SelectedButton)
            {
                tb.IsChecked = true;
            }
            else
            {
                tb.IsChecked = false;
            }
        }

        private void buttonActive_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == m_SelectedButton)
            {
                tb.IsChecked = true;
            }
            else
            {
                tb.IsChecked = false;
            }
        }

        private void buttonShutdown_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = sender as ToggleButton;
            if (tb == m_SelectedButton)
            {
                tb.IsChecked = true;
            }
            else
            {
                tb.IsChecked = false;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Only drops the view references. A view still shown in dockContent stays there.
        /// </summary>
        public void Dispose()
        {
            m_ActiveAnalysis = null;
            m_GeneralAnalysis = null;
            m_StartupAnalysis = null;
            m_ShutdownAnalysis = null;
        }
        #endregion
    }
}

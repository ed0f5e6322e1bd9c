/*
 * Builds a two-level editor: a main grid of alert trigger groups whose row details hold sub-grids
 * of single triggers, and a side panel showing the settings page of the chosen trigger. On load
 * every group is expanded and the first trigger of the first group is selected, which fills the
 * panel through the sub-grid selection handler. Selection is kept to one trigger across all
 * sub-grids, and group rows are never left selected. OK asks every trigger's page to store its
 * settings before closing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using BELVIVEL.Controls;
using PCAnalyzerUI.Classes;
using PCAnalyzerUI.Controls;
using PCAnalyzerUI.Interfaces;

namespace PCAnalyzerUI.Dialogs
{
    /// <summary>
    /// Lets the user configure the performance alert triggers.
    /// </summary>
    public partial class AdvancedSettingsDialog : CustomWindow
    {
        /// <summary>
        /// Groups shown in the main grid; StoreSettings walks this same collection, so replacing it
        /// through DataSource changes which pages are saved.
        /// </summary>
        private ObservableCollection<PerformanceTriggerGroupItem> m_DataSource;

        public ObservableCollection<PerformanceTriggerGroupItem> DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        public AdvancedSettingsDialog()
        {
            InitializeComponent();

            // Group rows must not stay selected; the unselect is posted at Render priority so it
            // runs after the current selection change has finished rather than inside it.
            dataGridMain.SelectionChanged += (o, e) =>
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => dataGridMain.UnselectAll()));

            // Three groups: CPU with one trigger, memory with four, disk with none.
            m_DataSource = new ObservableCollection<PerformanceTriggerGroupItem>
            {
                new PerformanceTriggerGroupItem(Properties.Resources.IDS_CPU_ALERT_TRIGGERS, new object[]
                {
                    new PerformanceTriggerSettingsItem(Properties.Resources.IDS_PER_PROCESS_CONSUMPTION, new PercentOfCpuTriggerSettings())
                }),
                new PerformanceTriggerGroupItem(Properties.Resources.IDS_MEMORY_ALERT_TRIGGERS, new object[]
                {
                    new PerformanceTriggerSettingsItem(Properties.Resources.IDS_OVERALL_MEMORY_USAGE, new PercentOfRamTriggerSettings()),
                    new PerformanceTriggerSettingsItem(Properties.Resources.IDS_OVERALL_PAGING, new PercentOfPageFileTriggerSettings()),
                    new PerformanceTriggerSettingsItem(Properties.Resources.IDS_PER_PROCESS_PAGING, new NumberOfPagesOutputTriggersSettings()),
                    new PerformanceTriggerSettingsItem(Properties.Resources.IDS_ALLOWED_MEMORY_USAGE, new ProcessPhysicalMemoryLimitTriggerSettings())
                }),
                new PerformanceTriggerGroupItem(Properties.Resources.IDS_DISK_ALERT_TRIGGERS, new object[0])
            };
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Walks from each group row to the first DataGrid in its details and deselects every
        /// selected row whose item is not ptsiComp, so only the given trigger stays selected across
        /// groups.
        /// </summary>
        private void ClearDataGridSelections(PerformanceTriggerSettingsItem ptsiComp)
        {
            foreach (DataGridRow groupRow in Globals.FindChildren<DataGridRow>(dataGridMain))
            {
                foreach (DataGridDetailsPresenter presenter in Globals.FindChildren<DataGridDetailsPresenter>(groupRow))
                {
                    DataGrid subGrid = Globals.FindChildren<DataGrid>(presenter).FirstOrDefault();
                    if (subGrid == null)
                    {
                        continue;
                    }

                    foreach (DataGridRow row in Globals.FindChildren<DataGridRow>(subGrid))
                    {
                        if (row.IsSelected && (PerformanceTriggerSettingsItem)row.Item != ptsiComp)
                        {
                            row.IsSelected = false;
                        }
                    }
                }
            }
        }

        private void dataGridSub_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselection alone, such as the rows ClearDataGridSelections unselects, raises this
            // event with no added items; returning here keeps those events from touching the
            // panel.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            PerformanceTriggerSettingsItem item = e.AddedItems[0] as PerformanceTriggerSettingsItem;
            if (item != null)
            {
                // The panel holds one page at a time: the old one is removed before the chosen
                // trigger's page is added.
                contentContainer.Children.Clear();
                contentContainer.Children.Add((UIElement)item.SettingsPage);
                ClearDataGridSelections(item);
            }
        }

        private void ToggleExpanderButtons()
        {
            // Checks the first toggle button found in each group row, the state Expander_Checked
            // pairs with visible row details.
            foreach (DataGridRow row in Globals.FindChildren<DataGridRow>(dataGridMain))
            {
                DataGridToggleButton toggle = Globals.FindChildren<DataGridToggleButton>(row).FirstOrDefault();
                if (toggle != null)
                {
                    toggle.IsChecked = true;
                }
            }
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached first so the expand-and-select work runs once; it waits for Loaded because
            // the rows it searches are in the visual tree only then.
            Loaded -= CustomWindow_Loaded;
            ToggleExpanderButtons();
            SelectFirstDataGridItem();
        }

        private void Expander_Unchecked(object sender, RoutedEventArgs e)
        {
            SetRowDetailsVisibility((DependencyObject)e.OriginalSource, Visibility.Collapsed);
            ToggleButton toggle = e.OriginalSource as ToggleButton;
            toggle.IsChecked = false;
        }

        private void Expander_Checked(object sender, RoutedEventArgs e)
        {
            SetRowDetailsVisibility((DependencyObject)e.OriginalSource, Visibility.Visible);
            ToggleButton toggle = e.OriginalSource as ToggleButton;
            toggle.IsChecked = true;
        }

        private static void SetRowDetailsVisibility(DependencyObject source, Visibility visibility)
        {
            // Climbs the parents from the toggle and stops at the nearest element whose exact type
            // is DataGridRow; a subclass would not match, and if none is found nothing changes.
            for (DependencyObject element = source; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element.GetType() == typeof(DataGridRow))
                {
                    ((DataGridRow)element).DetailsVisibility = visibility;
                    break;
                }
            }
        }

        private void SelectFirstDataGridItem()
        {
            // Descends group row, details presenter, then first nested row, returning quietly when
            // a level is missing; selecting the row raises the sub-grid's SelectionChanged, which
            // loads its page into the panel.
            DataGridRow groupRow = Globals.FindChildren<DataGridRow>(dataGridMain).FirstOrDefault();
            if (groupRow == null)
            {
                return;
            }

            DataGridDetailsPresenter presenter = Globals.FindChildren<DataGridDetailsPresenter>(groupRow).FirstOrDefault();
            if (presenter == null)
            {
                return;
            }

            DataGridRow firstRow = Globals.FindChildren<DataGridRow>(presenter).FirstOrDefault();
            if (firstRow != null)
            {
                firstRow.IsSelected = true;
            }
        }

        private void StoreSettings()
        {
            // Every trigger's page must implement ISettingsPage; an empty group such as disk adds
            // no calls.
            foreach (PerformanceTriggerGroupItem group in m_DataSource)
            {
                foreach (PerformanceTriggerSettingsItem item in group.DataSource)
                {
                    ((ISettingsPage)item.SettingsPage).StoreSettings();
                }
            }
        }

        private void wizardBar_WizardButton(object sender, RoutedEventArgs e)
        {
            WizardButtonEventArgs args = e as WizardButtonEventArgs;
            // OK saves all pages then closes; HELP opens a help topic with the main window as
            // owner; other buttons are ignored here.
            switch (args.Button)
            {
                case BUTTONS.OK:
                    StoreSettings();
                    Close();
                    break;
                case BUTTONS.HELP:
                    BELVIVEL.Common.Commands.Help.Execute("622", Application.Current.MainWindow);
                    break;
            }
        }
    }
}

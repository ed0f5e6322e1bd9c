/*
 * Shows session items in a data grid bound through the GridDataSource dependency property, and
 * lets a toggle in each row show or hide that row's details. The checked and unchecked handlers
 * climb the visual tree from the toggle button to its enclosing DataGridRow and set that row's
 * DetailsVisibility. When loading finishes, the control raises OnStartupAnalysisLoaded so a
 * subscriber can act on the grid. HasItems and ProcessGrid give callers the grid's state and the
 * inner grid itself.
 */
namespace PCAnalyzerUI.Controls
{
    /// <summary>
    /// Interaction logic for InactiveProcessDataGridControl.xaml
    /// </summary>
    public partial class InactiveProcessDataGridControl : System.Windows.Controls.UserControl
    {
        #region Class Members

        public delegate void StartupAnalysisLoadedEventHandler();
        public event StartupAnalysisLoadedEventHandler OnStartupAnalysisLoaded;

        /// <summary>
        /// Registered under the name GridDataSource with default metadata, so the value is null
        /// until a collection is assigned or bound.
        /// </summary>
        public static System.Windows.DependencyProperty DataSourceProperty = 
                            System.Windows.DependencyProperty.Register
                            ("GridDataSource", typeof(System.Collections.ObjectModel.ObservableCollection<PCAnalyzerUI.SessionItem>),
                            typeof(PCAnalyzerUI.Controls.InactiveProcessDataGridControl), 
                            new System.Windows.PropertyMetadata());

        #endregion
        
        #region Constructors and destructors provided by framework.
        
        public InactiveProcessDataGridControl()
        {
            InitializeComponent();
        }
        
        #endregion

        #region Properties

        public System.Collections.ObjectModel.ObservableCollection<PCAnalyzerUI.SessionItem> GridDataSource
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<PCAnalyzerUI.SessionItem>)GetValue(DataSourceProperty);
            }

            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Returns true if the datagrid item source has items in it.
        /// </summary>
        public bool HasItems
        {
            get
            {
                // A missing source counts as empty, so callers can test this before any binding
                // has happened without their own null check.
                if (this.GridDataSource == null)
                {
                    return false;
                }

                if (this.GridDataSource.Count <= 0)
                {
                    return false;
                }

                return true;
            }
        }
        #endregion

        #region Event handlers and related functions.

        private void ExpanderInactiveProcessDataGridDetails_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.DependencyObject cParent = e.OriginalSource as System.Windows.DependencyObject;
            System.Windows.Controls.DataGridRow cMatch;

            // Moves up the visual tree one parent at a time until it reaches a DataGridRow or runs
            // out of parents. The exact type comparison means a subclass of DataGridRow would not
            // match.
            while (cParent != null)
            {
                System.Type cParentType = cParent.GetType();
                if (cParentType == typeof(System.Windows.Controls.DataGridRow))
                {
                    cMatch = cParent as System.Windows.Controls.DataGridRow;
                    cMatch.DetailsVisibility = System.Windows.Visibility.Visible;
                    break;
                }
                else
                {
                    cParent = System.Windows.Media.VisualTreeHelper.GetParent(cParent);
                }
            }

            // The event's original source is expected to be the ToggleButton itself, which is left
            // checked.
            System.Windows.Controls.Primitives.ToggleButton cButton = e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
            cButton.IsChecked = true;
        }

        private void ExpanderInactiveProcessDataGridDetails_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.DependencyObject cParent = e.OriginalSource as System.Windows.DependencyObject;
            System.Windows.Controls.DataGridRow cMatch;

            // Same upward search as the checked handler, but the found row's details are collapsed
            // instead of shown.
            while (cParent != null)
            {
                System.Type cParentType = cParent.GetType();
                if (cParentType == typeof(System.Windows.Controls.DataGridRow))
                {
                    cMatch = cParent as System.Windows.Controls.DataGridRow;
                    cMatch.DetailsVisibility = System.Windows.Visibility.Collapsed;
                    break;
                }
                else
                {
                    cParent = System.Windows.Media.VisualTreeHelper.GetParent(cParent);
                }
            }

            System.Windows.Controls.Primitives.ToggleButton cButton = e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
            cButton.IsChecked = false;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The event is raised only when something has subscribed, so loading also works with
            // no listener attached.
            if (this.OnStartupAnalysisLoaded != null)
                this.OnStartupAnalysisLoaded();
        }      
        #endregion

        public System.Windows.Controls.DataGrid ProcessGrid
        {
            get
            {
                return dataGridMain;
            }
        }
    }
}

/*
 * Holds startup, active and shutdown summary views, each initialized for its state once the XAML
 * components exist, and raises UILoaded when the control loads.
 */
namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for GeneralAnalysisControl.xaml
    /// </summary>
    public partial class GeneralAnalysisControl : System.Windows.Controls.UserControl
    {
        public delegate void UILoadedEventHandler();
        public event UILoadedEventHandler UILoaded;

        #region Constructors and destructors provided by framework.

        public GeneralAnalysisControl()
        {
            InitializeComponent();
            // InitializeComponent has to run first, because it creates the named summary elements
            // these calls use.
            this.startupSummary.InitializeView(PM_STATE.PM_STARTUP);
            this.activeSummary.InitializeView(PM_STATE.PM_ACTIVE);
            this.shutdownSummary.InitializeView(PM_STATE.PM_SHUTDOWN);
        }

        #endregion

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (UILoaded != null)
                UILoaded();
        }
    }
}

namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for GeneralTabControl.xaml
    /// </summary>
    public partial class GeneralTabControl : System.Windows.Controls.UserControl
    {
        #region Constructors and destructors provided by framework.

        public GeneralTabControl()
        {
            InitializeComponent();
            // Each summary is initialized for its own state right after InitializeComponent, when
            // the named controls first exist.
            this.startupSummary.InitializeView(PM_STATE.PM_STARTUP);
            this.activeSummary.InitializeView(PM_STATE.PM_ACTIVE);
            this.shutdownSummary.InitializeView(PM_STATE.PM_SHUTDOWN);
        }

        #endregion
    }
}

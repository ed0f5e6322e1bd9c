namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for GraphControl.xaml
    /// </summary>
    public partial class GraphControl : System.Windows.Controls.UserControl
    {
        #region Constructors and destructors provided by framework.
        
        public GraphControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers and related functions.

        /// <summary>
        /// Initialization function for the specified state.
        /// </summary>
        public void Initalize(PM_STATE i_eInitState)
        {
            // The active state returns early; every other state falls through to the same end, so
            // this method has no visible effect yet.
            if (i_eInitState == PM_STATE.PM_ACTIVE) 
            {
                return;
            }
        }

        /// <summary>
        /// Set the ItemsSource of the chart to the specified set of data.
        /// </summary>
        public void SetItemSource(object[] i_oSource)
        {
            chartMain.DataContext = i_oSource;
        }

        /// <summary>
        /// Update chart data.
        /// </summary>
        private void UpdateChart()
        {
            // Passes 1 to GetRecentCpuUsage; the chart shows whatever that call returns, bound
            // through DataContext rather than ItemsSource.
            ProcessDBDataLayer.DatabaseSQLite.ProcessorStat[] arrCpuUsage = PCAnalyzerUI.Globals.DBEngine().GetRecentCpuUsage(1);
            SetItemSource(arrCpuUsage);
        }

        /// <summary>
        /// Handles the system timer tick event to update chart data.
        /// </summary>
        private void OnUpdateTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
        	// Only update the chart if it is visible.
        	if (this.IsVisible)
        	{
            	this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, 
            	                       new System.Action(() =>
                                   {
                                    // Visibility is checked again on the UI thread because it can
                                    // change between the timer check and the dispatched call.
                                    if (this.IsVisible)
                                    {
                                       UpdateChart();
                                    }
                                   })
            	                      );
        	}
        }

        #endregion

    }
}

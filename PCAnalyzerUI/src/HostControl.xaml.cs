/*
 * Implements the tool UI contract by placing a main analysis control in its layout panel and
 * handing that panel out through Layout. The panel reference is stored only once the control
 * loads, so Layout returns null before then and again after Dispose clears it.
 */
namespace PCAnalyzerUI
{
    /// <summary>
    /// Interaction logic for HostControl.xaml
    /// </summary>
    public partial class HostControl : System.Windows.Controls.UserControl, BELVIVEL.Common.IToolUI, System.IDisposable
    {
        System.Windows.Controls.DockPanel m_panelDock;

        #region IToolUI Members

        public System.Windows.Controls.DockPanel Layout()
        {
            return m_panelDock;
        }

        #endregion

        #region Constructors / Destructor

        public HostControl()
        {
            InitializeComponent();
            panelLayout.Children.Add(new MainAnalysisControl());
        }
        #endregion
        #region Event handlers
        private void wndHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.m_panelDock = this.panelLayout;
        }
        #endregion

        public void Refresh()
        {
        }

        public void Dispose()
        {
            m_panelDock = null;
        }
    }
}

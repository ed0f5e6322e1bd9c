/*
 * Hosts the problems page: the XAML's dock panel receives a new ProblemsPageControl at
 * construction, and Refresh asks ProblemManager to reload the problems.
 */
namespace ProblemsPageWPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HostControl.xaml
    /// </summary>
    public partial class HostControl : UserControl, BELVIVEL.Common.IToolUI
    {
        DockPanel m_panelDock = null;
        public DockPanel Layout { get { return m_panelDock; } }
   
        public HostControl()
        {
            // Initialize component
            this.InitializeComponent();
            // panelLayout exists only after InitializeComponent, so the field is captured here and
            // not at declaration.
            m_panelDock = this.panelLayout;

            //Create Control
            m_panelDock.Children.Add(new ProblemsPageControl());
        }

        public void Refresh()
        {
            ProblemsPageWPFUI.Classes.ProblemManager.ReloadProblems();
        }
    }
}

/*
 * Host user control for the tool UI: on construction it builds its XAML, keeps the dock panel for
 * the Layout property and adds a new TweaksControl to that panel.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using SystemTweakUI.Classes;
using BELVIVEL.Common;

namespace SystemTweakUI.Controls
{
    /// <summary>
    /// Interaction logic for HostControl.xaml
    /// </summary>
    public partial class HostControl : UserControl, IToolUI
    {
        public DockPanel Layout
        {
            get
            {
                return m_panelDock;
            }
        }

        DockPanel m_panelDock = null;
        public HostControl()
        {
            
            InitializeComponent();
            // Has to follow InitializeComponent, which is what assigns panelLayout.
            m_panelDock = this.panelLayout;
            TweaksControl control = new TweaksControl();

            panelLayout.Children.Add(control);
        }

        public void Refresh()
        {
            
        }
    }
}

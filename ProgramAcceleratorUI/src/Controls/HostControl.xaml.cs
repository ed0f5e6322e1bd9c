/*
 * Hosts the tool's UI. On construction it loads its markup, exposes the panelLayout dock as
 * Layout, calls ManagedPAEngine.Reset and docks a new ProgramAcceleratorBeforeScanControl in it.
 */
using System;
using System.Windows.Controls;
using BELVIVEL.Common;
using ProgramAcceleratorUI.Classes;

namespace ProgramAcceleratorUI.Controls
{
    public partial class HostControl : UserControl, IToolUI
    {
        private DockPanel m_panelDock;
        public DockPanel Layout
		{
			get
			{
				return m_panelDock;
			}
		}

        public HostControl()
        {
            // Any exception is dropped; if InitializeComponent throws, Layout stays null and
            // nothing is docked.
            try
            {                
                // Load the layout for this control
                InitializeComponent();

                // Setup our variables
                m_panelDock = panelLayout;

                ManagedPAEngine.Reset();

                // Load control
                ProgramAcceleratorBeforeScanControl ctrlMain = new ProgramAcceleratorBeforeScanControl();
		        m_panelDock.Children.Add(ctrlMain);
            }
            catch (Exception)
            {
            }
        }

        public void Refresh()
        {
        }
    }
}

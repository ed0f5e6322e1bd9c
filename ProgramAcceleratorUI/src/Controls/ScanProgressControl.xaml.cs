/*
 * Shows which item the scan is on: the constructor fills CurrentItem from the IDS_SCANNING format
 * with an empty name, and UpdateCurrentItemText queues later updates on the Dispatcher from the
 * engine's progress reports.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using BELVIVEL;
using BELVIVEL.Common;

using ProgramAcceleratorUI.Classes;
using ProgramAcceleratorUI.Properties;
using System.Windows.Threading;

namespace ProgramAcceleratorUI.Controls
{
    /// <summary>
    /// Interaction logic for ScanProgressControl.xaml
    /// </summary>
    public partial class ScanProgressControl : UserControl
    {
        #region CTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public ScanProgressControl()
        {

            InitializeComponent();
            // String.Format with an empty argument yields the scanning text with no item name
            // until the first report arrives.
            CurrentItem.Text = String.Format(ProgramAcceleratorUI.Properties.Resources.IDS_SCANNING, "");
        } 
        #endregion
        #region Methods
        public void UpdateCurrentItemText(ManagedPAEngine.ProgressChangedArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,  new Action(() =>
                {
                    // A named item replaces text and tooltip; a null item clears both; an item
                    // with an empty name leaves the previous text in place.
                    if (e.PAItem != null && !string.IsNullOrEmpty(e.PAItem.ItemName))
                    {
                        CurrentItem.Text = String.Format(ProgramAcceleratorUI.Properties.Resources.IDS_SCANNING, e.PAItem.ItemName);
                        CurrentItem.ToolTip = e.PAItem.ItemName;
                    }
                    if (e.PAItem == null)
                    {
                        CurrentItem.Text = "";
                        CurrentItem.ToolTip = "";
                    }
                    return;
                }));
        } 
        #endregion
    }
}

/*
 * Code-behind for the optimization status user control; its constructor just loads the markup via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ProgramAcceleratorUI.Controls
{
    public partial class OptimizationStatus : UserControl
    {
        #region Constructor
        public OptimizationStatus()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        #endregion
    }
}

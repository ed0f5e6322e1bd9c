/*
 * Code-behind for the optimization header banner user control, whose constructor only loads its
 * markup via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ProgramAcceleratorUI.Controls
{
	public partial class OptimizationHeaderBanner : UserControl
    {
        #region Constructor
        public OptimizationHeaderBanner()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        #endregion
    }
}

/*
 * Code-behind for a header banner user control; the constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ProgramAcceleratorUI.Controls
{
	public partial class HeaderBanner : UserControl
    {
        #region Constructor
        public HeaderBanner()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        #endregion
    }
}

/*
 * Code-behind with no logic of its own; its constructor only loads the content defined in the
 * matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

using BELVIVEL;
using BELVIVEL.Common;

namespace ProgramAcceleratorUI.Controls
{
    /// <summary>
    /// Interaction logic for ScanNow.xaml
    /// </summary>
    public partial class ScanNow : UserControl
    {


        #region CTOR
        public ScanNow()
        {
            InitializeComponent();
        } 
        #endregion
    }
}

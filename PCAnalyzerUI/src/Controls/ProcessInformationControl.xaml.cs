/*
 * Hosts a user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent, with no state or logic of its own.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

using BELVIVEL.Controls;
using ProcessDBDataLayer;
using System.Timers;


namespace PCAnalyzerUI.Controls
{
    public partial class ProcessInformationControl : UserControl
    {
        //
        // construction
        //
        public ProcessInformationControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the report group user control; it only builds its XAML content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SystemTweakUI.Classes;

namespace SystemTweakUI.Controls
{
    /// <summary>
    /// Interaction logic for ReportGroupControl.xaml
    /// </summary>
    public partial class ReportGroupControl : UserControl
    {
        public ReportGroupControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the fixed-problem report group control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ProblemsPageWPFUI.Controls
{
    /// <summary>
    /// FixedProbelmReportGroupControl.xaml 的交互逻辑
    /// </summary>
    public partial class FixedProbelmReportGroup : UserControl
    {
        public FixedProbelmReportGroup()
        {
            InitializeComponent();
        }
    }
}

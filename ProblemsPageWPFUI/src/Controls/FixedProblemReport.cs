/*
 * Code-behind for the fixed-problem report control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ProblemsPageWPFUI.Controls
{
    /// <summary>
    /// FixedProblemReportControl.xaml 的交互逻辑
    /// </summary>
    public partial class FixedProblemReport : UserControl
    {
        public FixedProblemReport()
        {
            InitializeComponent();
        }

    }
}

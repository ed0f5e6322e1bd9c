/*
 * Only loads the XAML-defined layout; no behaviour of its own is added.
 */
using System.Windows.Controls;

namespace PCAnalyzerUI
{
    public partial class SummaryGraphsControl : UserControl
    {
        public SummaryGraphsControl()
        {
            InitializeComponent();
        }
    }
}

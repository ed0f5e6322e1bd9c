// Stands in for the WPF Toolkit's charting control (assembly System.Windows.Controls.DataVisualization.Toolkit),
// which no package registry serves. PCAnalyzerUI GraphControl only sets its DataContext; it draws nothing.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public class Chart : Control
    {
    }
}

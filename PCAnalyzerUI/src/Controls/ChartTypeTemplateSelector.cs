/*
 * Chooses the chart content template, always looking up the CPUAndMemoryChart resource from the
 * container whatever the item is.
 */
namespace PCAnalyzerUI.Controls
{
    public class ChartTypeTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            System.Windows.FrameworkElement cElement = container as System.Windows.FrameworkElement;

            System.Windows.DataTemplate template = cElement.FindResource("CPUAndMemoryChart") as System.Windows.DataTemplate;

            // The same template is also assigned to the container's ContentTemplate property,
            // found by reflection, so the container must have a property of that name.
            cElement.GetType().GetProperty("ContentTemplate").SetValue(cElement, template, null);

            return (System.Windows.DataTemplate)cElement.FindResource("CPUAndMemoryChart");
        }

    }
}

/*
 * Picks the details template for a data grid row from its alert category item: rows with no alerts
 * get RowDetailsNoAlertTemplate, all others RowDetailsAlertTemplate.
 */
namespace PCAnalyzerUI.Controls
{
    public class RowDetailsTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            System.Windows.FrameworkElement cElement = container as System.Windows.FrameworkElement;

            // The container's templated parent must be a DataGridRow whose Item is a
            // PerformanceAlertCategoryItem, because both casts are used without null checks.
            System.Windows.Controls.DataGridRow cRow = cElement.TemplatedParent as System.Windows.Controls.DataGridRow;
            PCAnalyzerUI.Classes.PerformanceAlertCategoryItem cAlertsItem = cRow.Item as PCAnalyzerUI.Classes.PerformanceAlertCategoryItem;

            if (cAlertsItem.AlertItems.Count == 0)
            {
                return (System.Windows.DataTemplate)cElement.FindResource("RowDetailsNoAlertTemplate");
            }
            else
            {
                return (System.Windows.DataTemplate)cElement.FindResource("RowDetailsAlertTemplate");
            }

        }
    }
}

/*
 * Code-behind for a group header whose DataContext is a ProblemGroup. Its checkbox copies its
 * checked state onto every problem in the group, and ProblemManager is then told the selection
 * changed.
 */
namespace ProblemsPageWPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using ProblemsPageWPFUI.Classes;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for ProblemGroupControl.xaml
    /// </summary>
    public partial class ProblemGroupControl : UserControl
    {
        public ProblemGroupControl()
        {
            this.InitializeComponent();
        }

        private void GroupCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ProblemGroup myGroup = this.DataContext as ProblemGroup;
                foreach (Problem aProblem in myGroup.ProblemItems)
                {
                    aProblem.IsSelected = (sender as CheckBox).IsChecked.Value;
                }
            }

            // The notification is sent even when there is no DataContext and no problem was
            // changed.
            ProblemManager.NotifySelectedProblemChange();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //use rectangle to hidden the header... layout is ugly
            //but click group can select problem in it...
            if ((((sender as ProblemGroupControl).Parent as StackPanel).Children[0] as Rectangle).Visibility == Visibility.Collapsed)
            {
                // This runs only when the first child of the parent StackPanel, a Rectangle, is
                // collapsed; the header border then gets a top-left corner radius of 5.
                GroupHeaderBorder.CornerRadius = new CornerRadius(5, 0, 0, 0);
            }
        }
    }
}

/*
 * Code-behind for one problem row whose DataContext is a Problem. Checking the row's box updates
 * that problem and keeps its group's selection in step, then ProblemManager is told the selection
 * changed. Hiding the row stops monitoring that problem by its index and reloads the list.
 */
namespace ProblemsPageWPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using ProblemsPageWPFUI.Classes;

    /// <summary>
    /// Interaction logic for ProblemControl.xaml
    /// </summary>
    public partial class ProblemControl : UserControl
    {
        public ProblemControl()
        {
            this.InitializeComponent();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool bIsChecked = (sender as CheckBox).IsChecked.Value;

            Problem ThisProblem = (Problem)this.DataContext;
            ThisProblem.IsSelected = bIsChecked;

            if (bIsChecked == true)
            {
                int NumSelected = 0;
                foreach (Problem aProblem in ThisProblem.Group.ProblemItems)
                {
                    if (aProblem.IsSelected == true)
                    {
                        NumSelected++;
                    }
                }

                
                // The group becomes selected only when every item in it is selected: with 3
                // problems and 2 already checked, checking the third makes NumSelected 3, equal to
                // Count.
                if (ThisProblem.Group.ProblemItems.Count == NumSelected)
                {
                    ThisProblem.Group.IsSelected = true;
                }
            }
            else
            {
                // Unchecking any single item clears the group's selection, since the group is no
                // longer fully selected.
                if (ThisProblem.Group.IsSelected == true)
                {
                    ThisProblem.Group.IsSelected = false;
                }
            }

            ProblemManager.NotifySelectedProblemChange();
        }

        private void OnHideItem(object sender, RoutedEventArgs e)
        {
            Problem problem = (Problem)this.DataContext;
            ProblemManager.StopMonitorProblem(problem.Index);
            ProblemManager.ReloadProblems();
        }
    }
}
